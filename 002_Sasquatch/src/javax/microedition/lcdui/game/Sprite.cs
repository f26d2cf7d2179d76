/*
 * Turns an image into an animated, movable sprite that draws itself and resolves its own motion
 * and collisions each time it is painted. The sheet is cut into per-frame textures and row-major
 * Color arrays. paint culls, calls update() (gravity, Move by speed, then collision against a tile
 * layer and nearby sprites from a LayerManager), then draws the current frame, trails and attached
 * components and may advance the frame. Drawing and pixel collision both rely on spriteTransform,
 * which setPosition, rotation, zoom and mirror changes rebuild. Collision results (normals, hit
 * sprites, last tile) gather in fields that update() clears at the start of each tick, and the
 * shared collisionInfo C is reused across tests.
 */
using System;

namespace javax.microedition.lcdui.game
{
    public class Sprite : Layer
    {
        //**********************ENUMARATIONS
        public const int TRANS_NONE = 0;
        /// <summary>
        /// Every value is passed straight to Graphics.drawImage as the transform argument;
        /// setTransform changes the drawing matrix only for TRANS_MIRROR.
        /// </summary>
        public const int TRANS_ROT90 = 5;
        public const int TRANS_ROT180 = 3;
        public const int TRANS_ROT270 = 6;
        public const int TRANS_MIRROR = 2;
        public const int TRANS_MIRROR_ROT90 = 7;
        public const int TRANS_MIRROR_ROT180 = 1;
        public const int TRANS_MIRROR_ROT270 = 4;

        /// <summary>
        /// Picks the trail branch in paint, which only sliced sprites reach; TRAIL_PARTICLES has no
        /// case there and lands in the default, which draws no trail.
        /// </summary>
        public const byte TRAIL_GHOST = 0;
        public const byte TRAIL_TRAIL = 1;
        public const byte TRAIL_TRAIL_LIGHT = 3;
        public const byte TRAIL_PARTICLES = 2;


        //**********************GRAVITY
        public static float GRAVITY = 1.25f;
        /// <summary>
        /// update() adds GRAVITY to yspeed each tick and caps it at GRAVITY * TERMINALFACTOR, so
        /// with these defaults falling speed stops at 1.25 * 30 = 37.5 per tick.
        /// </summary>
        public static int TERMINALFACTOR = 30;
        public static float RADENTFRICTION = 1.0f;
        /// <summary>
        /// The sprite scan in collidesWith(bool) counts a layer as a sprite only if its own type or
        /// its direct base type equals this one; deeper subclasses are passed over.
        /// </summary>
        static System.Type SPRITETYPE = System.Type.GetType("javax.microedition.lcdui.game.Sprite");

        //**********************OTHER INTERNAL USED VARIABLES

        Microsoft.Xna.Framework.Vector2 averageIntersectionPoint = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Divides the next Move and the gravity step in update; Move sets it back to 1, so a value
        /// set here affects a single move only.
        /// </summary>
        protected int slowDownFactor = 1;

        /// <summary>
        /// Offset of the reference pixel from the top-left corner, added to the position by
        /// getRefPixelX/Y; defineReferencePixel sets it together with ReferencePixel.
        /// </summary>
        int refX;
        int refY;

        /// <summary>
        /// Identity sequence 0..rawFrameCount-1, used whenever customFrameSequence is null.
        /// </summary>
        int[] rawFrameSequence;
        /// <summary>
        /// Entries are frame numbers; nextFrame reads -1 and -2 as markers rather than frames.
        /// </summary>
        int[] customFrameSequence;
        /// <summary>
        /// Position inside the active sequence, not a frame number; getFrame wraps it with modulo.
        /// </summary>
        int currentFrameIndex;

        int transform;

        /// <summary>
        /// Frame size from the last setImage; setImage resets width, height and the collision
        /// rectangle only when this size changes.
        /// </summary>
        int rawHeight;
        int rawWidth;

        private String sRes;
        private int rawFrameCount = 0;
        /// <summary>
        /// Frame count for an Image[] sprite; setImage falls back to it only when the image is
        /// null.
        /// </summary>
        private int frames;
        /// <summary>
        /// The whole sheet; the unsliced paint branch draws it clipped to one frame cell.
        /// </summary>
        protected Image pic = null;
        /// <summary>
        /// One texture per frame, indexed by frame number, the value read from the frame sequence.
        /// </summary>
        protected Image[] pics;
        /// <summary>
        /// Pixel copies of each frame in row-major order, kept parallel to pics and read by pixel
        /// collision and the opaque-bounds scan.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Color[][] pics_pixels;
        /// <summary>
        /// Selects paint's branch; setImage always sets it to true, so sprites built from a single
        /// sheet also end on the per-frame branch.
        /// </summary>
        private bool isSliced = false;

        /// <summary>
        /// Passed only to the draw of the main frame, not to trails, components or the interpolated
        /// frame.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.Effect theFX;

        /// <summary>
        /// When on, tile pixel collision counts only tile pixels equal to collisionColor.
        /// </summary>
        private bool isGivenCollisionColor = false;
        private Microsoft.Xna.Framework.Graphics.Color collisionColor;

        /// <summary>
        /// paint calls removeNow on an invisible sprite when this is set, so a sprite hidden by a
        /// -2 sequence entry removes itself on its next paint.
        /// </summary>
        private bool removeIfNotVisible;

        /// <summary>
        /// Points in frame-local pixels; getSpecialPoints maps them into world space on each call.
        /// </summary>
        private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> specialPoints;

        /// <summary>
        /// When set, paint advances the frame on every call, including calls where the sprite is
        /// culled off screen.
        /// </summary>
        bool autoNext;
        /// <summary>
        /// When on, paint blends the previous frame at half alpha and nextFrame advances only once
        /// every Interval calls.
        /// </summary>
        bool frameInterpolation;
        /// <summary>
        /// Used as a modulo divisor in nextFrame while interpolation is on, so it must be non-zero
        /// then.
        /// </summary>
        int Interval;

        /// <summary>
        /// components_overlaps are painted after this sprite's frame, so on top of it;
        /// components_overlapped are painted before it, so beneath.
        /// </summary>
        private System.Collections.Generic.List<spriteComponent> components_overlaps;
        private System.Collections.Generic.List<spriteComponent> components_overlapped;

        /// <summary>
        /// Tile layer tested for environment collisions in update and environmentPhisycs.
        /// </summary>
        protected XTiledLayer collision_layer;
        protected XTiledLayer tiles_layer;
        /// <summary>
        /// Source of candidate sprites for collidesWith(bool); while it is null that scan returns
        /// null.
        /// </summary>
        protected LayerManager lmanager;

        private bool applyGravity;
        /// <summary>
        /// applyEnvCollisions sends update() through environmentPhisycs; applyPhysics adds the
        /// bounce in doPhysics; applySpritesCollision false on either sprite makes
        /// collidesWith(Sprite, bool) report no collision.
        /// </summary>
        private bool applyEnvCollisions, applySpritesCollision, applyPhysics;
        private bool PixelCollisionDisabled;

        /// <summary>
        /// Fraction of speed kept on a bounce, multiplied by the other sprite's value;
        /// enableEnvCollisions sets it to 0 and enablePhysics(bool) to 1, so the later call decides
        /// it.
        /// </summary>
        public float ELASTICITY = 0.0f;
        /// <summary>
        /// Copied from the last sprite hit in collidesWith(bool); it starts at 1 and is not reset
        /// afterwards, so a bounce off tiles alone uses the value left by the last sprite hit.
        /// </summary>
        private float REMOTEELASTICITY;

        /// <summary>
        /// Degrees, unbounded; getRotation(true) folds it into 0..360.
        /// </summary>
        private float rotation = 0.0f;
        /// <summary>
        /// Plane passed to Matrix.CreateReflection; the default plane with normal Z leaves x and y
        /// unchanged, while the TRANS_MIRROR plane with normal X flips x.
        /// </summary>
        private Microsoft.Xna.Framework.Plane reflect;
        /// <summary>
        /// Uniform scale in updateTransform and drawImage; setImage sets it to 1.
        /// </summary>
        private float ZoomFactor;

        private bool TRAIL = false;
        private int TRAIL_MS = 0;
        /// <summary>
        /// Holds long[4] entries {frame number, x, y, time in ms}; setTrail(false) drops the list.
        /// </summary>
        private java.util.Vector trails = null;
        private byte TRAILTYPE;

        private byte AlphaFactor;
        private bool isOffScreenUpdatable;

        /// <summary>
        /// Shared collisionInfo returned by several collidesWith overloads, so a result held by a
        /// caller can be cleared by the next test unless C has been replaced by a new object.
        /// </summary>
        collisionInfo C;

        /// <summary>
        /// Local-to-world matrix rebuilt by updateTransform; pixel collision, world collision
        /// rectangles and getSpecialPoints all read it, so it has to follow the latest position,
        /// rotation and zoom.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix spriteTransform;
        /// <summary>
        /// One normal per hit gathered during a tick, averaged by getCollisionNormal and cleared by
        /// update.
        /// </summary>
        private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> collisionsNormal;
        /// <summary>
        /// World positions of the pixels hit in the latest IntersectPixels call; its first and last
        /// entries set the direction of a multi-pixel normal.
        /// </summary>
        private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> hitPoints;

        /// <summary>
        /// In frame-local pixels; getCollisionRectangle(true) maps it to world bounds.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle collisionRectangle;
        /// <summary>
        /// Pivot for rotation and drawing; updateTransform moves it to the origin before rotating,
        /// then to (getX(), getY()).
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 ReferencePixel;
        /// <summary>
        /// Counts nextFrame calls so that interpolation can advance only every Interval calls.
        /// </summary>
        private long counter = 0;

        /// <summary>
        /// Takes only the other sprite's sheet and frame size; motion, frame sequence, components
        /// and flags start fresh through setImage and init.
        /// </summary>
        public Sprite(Sprite sprite) :
            this(sprite.getIMG(), sprite.getWidth(), sprite.getHeight())
        {
        }

        public Sprite(Image image) :
            this(image, image.getWidth(), image.getHeight())
        {
        }

        /// <summary>
        /// Frame size comes from images[0], and every image is read as a block of that size.
        /// </summary>
        public Sprite(Image[] images)
        {
            isSliced = true;
            applySpritesCollision = true;
            setImage(images[0], images[0].getWidth(), images[0].getHeight());
            // setImage above cut images[0] as if it were a sheet; these lines replace those frames
            // with one frame per given image.
            pics = images;
            frames = pics.Length;
            rawFrameCount = frames;
            pics_pixels = new Microsoft.Xna.Framework.Graphics.Color[frames][];
            for (int i = 0; i < frames; i++)
            {
                pics_pixels[i] = new Microsoft.Xna.Framework.Graphics.Color[getWidth() * getHeight()];
                images[i].GetData(0, new Microsoft.Xna.Framework.Rectangle(0, 0, getWidth(), getHeight()), pics_pixels[i], 0, getWidth() * getHeight());
            }
            // Rebuilt because the sequence from setImage was sized for the slices of images[0],
            // not for the number of images.
            setRawFrameSequence();
            PixelCollisionDisabled = false;
            init();
        }  //sliced lmage

        public Sprite(Image image, int frameWidth, int frameHeight)
        {
            isSliced = false;
            applySpritesCollision = true;
            setImage(image, frameWidth, frameHeight);
            // init below replaces this rectangle with the bounds of frame 0's opaque pixels.
            defineCollisionRectangle(0, 0, frameWidth, frameHeight);
            PixelCollisionDisabled = false;
            init();
        }   //unsliced lmage and size

        public Sprite(int cols, int rows, Image image)
        {
            isSliced = false;
            applySpritesCollision = true;
            // Frame size is the integer quotient, so a 100-pixel-wide image split into 3 columns
            // gives 33-pixel frames and leaves the last pixel column unused.
            setImage(image, image.Width / cols, image.Height / rows);
            defineCollisionRectangle(0, 0, image.Width / cols, image.Height / rows);
            PixelCollisionDisabled = false;
            init();
        }

        /// <summary>
        /// Runs last in every constructor: resets motion, allocates the collision lists and sets
        /// the collision rectangle from frame 0, so pics_pixels must already be filled.
        /// </summary>
        private void init()
        {
            cineticEnergy = 0.0f;
            speedVector = Microsoft.Xna.Framework.Vector2.Zero;
            REMOTEELASTICITY = 1.0f;

            removeIfNotVisible = false;
            autoNext = false;

            collisionsNormal = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>(255);
            nearObj = new System.Collections.Generic.List<Sprite>(16);
            physicchain = new System.Collections.Generic.List<Action<Sprite>>();

            C = new collisionInfo();
            components_overlaps = new System.Collections.Generic.List<spriteComponent>();
            components_overlapped = new System.Collections.Generic.List<spriteComponent>();
            hitPoints = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>(255);
            PixelCollisionDisabled = false;
            reflect = new Microsoft.Xna.Framework.Plane(Microsoft.Xna.Framework.Vector4.UnitZ);
            specialPoints = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>();
            defineCollisionRectangle(calculateCollisionRectangleFromBitmap());
        }

        /// <summary>
        /// Bounds of frame 0's pixels with non-zero alpha; Width is maxx - minx, so opaque pixels
        /// spanning x = 2..9 give X = 2 and Width = 7. A fully transparent frame leaves the start
        /// values, giving X = 1024 and a negative size.
        /// </summary>
        private Microsoft.Xna.Framework.Rectangle calculateCollisionRectangleFromBitmap()
        {
            int minx = 1024;
            int miny = 1024;
            int maxx = 0;
            int maxy = 0;
            int w = getWidth();
            int h = getHeight();
            for (int i = 0; i < w; i++)
                for (int j = 0; j < h; j++)
                {
                    // GetData in setImage fills the buffer row by row (x + y*width).
                    var color = pics_pixels[0][i + j * w];
                    if (color.A > 0)
                    {
                        if (i < minx)
                            minx = i;
                        if (j < miny)
                            miny = j;
                        if (i > maxx)
                            maxx = i;
                        if (j > maxy)
                            maxy = j;
                    }
                }
            return new Microsoft.Xna.Framework.Rectangle(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// The point is in frame-local pixels, like the collision rectangle.
        /// </summary>
        public void addSpecialPoint(Microsoft.Xna.Framework.Vector2 p)
        {
            this.specialPoints.Add(p);
        }

        /// <summary>
        /// Returns a new list each call, so changing it does not touch the stored points; the
        /// values follow spriteTransform as it is at the time of the call.
        /// </summary>
        public System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> getSpecialPoints()
        {
            System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> result = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>();
            foreach (var item in specialPoints)
            {
                result.Add(Microsoft.Xna.Framework.Vector2.Transform(item, spriteTransform));
            }
            return result;
        }

        public void setRemoveIfNotVisible(bool b)
        {
            removeIfNotVisible = b;
        }

        public void autoNextFrame(bool b)
        {
            autoNext = b;
        }

        /// <summary>
        /// With interval 3, nextFrame moves on at the third call: counter values 0 and 1 return
        /// early, and 2 advances.
        /// </summary>
        public void setFrameInterpolation(bool v, int interval)
        {
            frameInterpolation = v;
            Interval = interval;
        }

        /// <summary>
        /// overlaps true draws the component above this sprite, false draws it below.
        /// </summary>
        public void addComponent(spriteComponent thecomponent, bool overlaps)
        {
            if (overlaps)
                components_overlaps.Add(thecomponent);
            else
                components_overlapped.Add(thecomponent);
        }

        public void removeComponent(spriteComponent thecomponent)
        {
            // Removes from the overlaps list first and tries the other list only if it was not
            // found there.
            if (!components_overlaps.Remove(thecomponent))
                components_overlapped.Remove(thecomponent);
        }

        public void setCollisionLayer(XTiledLayer collision)
        {
            collision_layer = collision;
        }

        public void setLayerManager(LayerManager lm)
        {
            lmanager = lm;
        }

        /// <summary>
        /// When set, the public collidesWith overloads drop to box tests even when a pixel test is
        /// asked for.
        /// </summary>
        public void disablePixelCollision(bool dis)
        {
            PixelCollisionDisabled = dis;
        }

        public void enableGravity(bool b)
        {
            applyGravity = b;
        }

        /// <summary>
        /// Also zeroes ELASTICITY, so enablePhysics has to come after this call to keep a bounce
        /// factor.
        /// </summary>
        public void enableEnvCollisions(bool b)
        {
            applyEnvCollisions = b;
            ELASTICITY = 0.0f;
        }

        public void enableSpritesCollision(bool b)
        {
            applySpritesCollision = b;
        }

        public bool isEnabledSpritesCollision()
        {
            return applySpritesCollision;
        }

        public void enablePhysics(bool b)
        {
            // Sets full elasticity even when b is false.
            ELASTICITY = 1.0f;
            applyPhysics = b;
        }

        public void enablePhysics(float elastic)
        {
            ELASTICITY = elastic;
            applyPhysics = true;
        }

        public void setCollisionColor(Microsoft.Xna.Framework.Graphics.Color c)
        {
            collisionColor = c;
        }

        public void toggleGivenCollisionColor(bool b)
        {
            isGivenCollisionColor = b;
        }

        public Sprite getSprite()
        {
            return this;
        }

        public void setFX(Microsoft.Xna.Framework.Graphics.Effect fx)
        {
            theFX = fx;
        }

        public Sprite clone()
        {
            // MemberwiseClone is shallow: images, pixel arrays, lists, components and C are shared
            // with the original.
            return (Sprite)this.MemberwiseClone();
        }

        public Image getIMG()
        {
            return pic;
        }


        /// <summary>
        /// Adds to the stored angle without wrapping; setRotation rebuilds the transform.
        /// </summary>
        public void Rotate(float degree)
        {
            this.setRotation(this.rotation + degree);
        }

        public void setRotation(float degree)
        {
            this.rotation = degree;
            updateTransform();
        }

        /// <summary>
        /// With simplify, -90 gives 270 and 450 gives 90; otherwise the raw accumulated angle is
        /// returned.
        /// </summary>
        public float getRotation(bool simplify)
        {
            if (simplify)
            {
                var r = this.rotation % 360.0f;
                if (r < 0)
                    r += 360.0f;
                return r;
            }
            else
                return this.rotation;
        }

        /// <summary>
        /// With XNA's row-vector matrices the steps run left to right: scale, reflect, subtract
        /// ReferencePixel, rotate, then translate to the position. At zoom 1, no rotation,
        /// reference (8,8) and position (100,50), local (0,0) maps to (92,42), and the reference
        /// pixel itself lands on the position.
        /// </summary>
        private void updateTransform()
        {
            spriteTransform = Microsoft.Xna.Framework.Matrix.CreateScale(this.ZoomFactor)
                             * Microsoft.Xna.Framework.Matrix.CreateReflection(this.reflect)
                             * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(-this.ReferencePixel, 0.0f))
                             * Microsoft.Xna.Framework.Matrix.CreateRotationZ(Microsoft.Xna.Framework.MathHelper.ToRadians(this.rotation))
                             * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(new Microsoft.Xna.Framework.Vector2(getX(), getY()), 0.0f));
            
        }

        /// <summary>
        /// Adds to the current zoom, so Zoom(0.5f) at zoom 1 gives 1.5.
        /// </summary>
        public void Zoom(float zoom)
        {
            ZoomFactor += zoom;
            updateTransform();
        }

        public void setZoom(float zoom)
        {
            ZoomFactor = zoom;
            updateTransform();
        }

        public float getZoom()
        {
            return ZoomFactor;
        }

        /// <summary>
        /// Turning trails on always starts an empty list, dropping earlier entries.
        /// </summary>
        public void setTrail(bool activate, int millisecs, byte type)
        {
            TRAIL = activate;
            TRAIL_MS = millisecs;
            TRAILTYPE = type;
            if (activate)
                trails = new java.util.Vector();
            else
                trails = null;
        }

        /// <summary>
        /// Byte arithmetic wraps around: AlphaFactor 200 plus 100 gives 44.
        /// </summary>
        public void Alpha(byte alpha)
        {
            AlphaFactor += alpha;
        }

        public void setAlpha(byte alpha)
        {
            AlphaFactor = alpha;
        }

        /// <summary>
        /// When on, paint skips the off-screen culling, so the sprite moves and collides while far
        /// from view.
        /// </summary>
        public void offScreenUpdates(bool status)
        {
            isOffScreenUpdatable = status;
        }

        /// <summary>
        /// Runs the per-frame step as well as drawing: an invisible sprite returns at once, a
        /// sprite far off screen is culled, and otherwise update() moves it and resolves collisions
        /// before drawing. A culled or invisible sprite therefore does not move, and components are
        /// painted, and so updated, through this same method.
        /// </summary>
        public override void paint(Graphics g)
        {
            // Truncated once here and used as the draw position for the frame and its components.
            int tx = (int)getX();
            int ty = (int)getY();
            int translx, transly;
            translx = g.getTranslateX();
            transly = g.getTranslateY();
            if (!isVisible())
            {
                if (removeIfNotVisible)
                    removeNow();
                return;
            }
            if (!isOffScreenUpdatable)
            {
                // Kept while within one screen of the view on each side: with ScreenW 800 the
                // right edge must be at least -800 and the left edge at most 1600 after the
                // graphics translation.
                if (tx + getWidth() + translx < -Sasquatch.helpers.GameConstants.ScreenW || tx + translx > Sasquatch.helpers.GameConstants.ScreenW * 2)
                {
                    if (autoNext)
                        nextFrame();
                    return;  //off screen culling
                }
                if (ty + getHeight() + transly < -Sasquatch.helpers.GameConstants.ScreenH || ty + transly > Sasquatch.helpers.GameConstants.ScreenH * 2)
                {
                    if (autoNext)
                        nextFrame();
                    return;
                }
            }
            // Motion and collision resolution happen here, once per paint call, before any
            // drawing.
            update();

            if (doCineticUpdate)
                cineticUpdate();

            // Set at index 0 when the last sequence entry is a marker or the same frame, so
            // interpolation does not blend with a frame that does not precede the current one.
            bool resetHistory = false;
            int currentframe = getFrameSequence()[getFrame()];
            int prevframe = 0;

            if (getFrame() > 0)
                prevframe = getFrameSequence()[getFrame() - 1];
            else
            {
                // At index 0 the previous entry wraps round to the end of the sequence.
                prevframe = getFrameSequence()[getFrameSequence().Length - 1];
                if (prevframe < 0 || prevframe == currentframe)
                    resetHistory = true;
            }
            if (!isSliced)
            {
                // && binds tighter than ||, so a non-null pic on its own is enough to draw.
                if (isVisible() && sRes != null && sRes != "" || pic != null)
                {
                    int oldx = g.getClipX();
                    int oldy = g.getClipY();
                    int oldw = g.getClipWidth();
                    int oldh = g.getClipHeight();
                    #region sprite painting
                    // Cells are counted row by row: a 128-wide sheet of 32-pixel frames has 4
                    // columns, so frame 6 is column 2, row 1, and the sheet is drawn shifted by
                    // (-64, -32) under a clip of one frame.
                    int sheetColumns = pic.getWidth() / rawWidth;

                    int column = currentframe % sheetColumns;
                    int row = currentframe / sheetColumns;

                    int offX = -rawWidth * column;
                    int offY = -rawHeight * row;
                    g.setClip((int)getX(), (int)getY(), rawWidth, rawHeight);
                    g.drawImage(pic, (int)getX() + offX, (int)getY() + offY, Graphics.TOP | Graphics.LEFT, transform, getRotation(false), ReferencePixel, ZoomFactor, AlphaFactor);
                    // Restores the caller's clip so later layers are not cut to this frame.
                    g.setClip(oldx, oldy, oldw, oldh);
                }
            }
            else
            {
                if (TRAIL)
                {
                    switch (TRAILTYPE)
                    {
                        // Draws each stored entry at its recorded frame and place, with alpha
                        // taken from 30% of AlphaFactor and the entry's age against TRAIL_MS,
                        // drops entries older than TRAIL_MS, then stores the current frame.
                        case TRAIL_GHOST:
                            // Looping over a copy lets removeElement shrink trails without
                            // disturbing the loop.
                            var ghostCopy = (System.Collections.ArrayList)trails.Clone();
                            if (trails != null)
                            {
                                foreach (long[] data in ghostCopy)
                                {
                                    byte ghostAlpha = (byte)(AlphaFactor * 0.3f * (1 - ((java.lang.system.currentTimeMillis() - data[3]) / TRAIL_MS)));
                                    g.drawImage(pics[(int)data[0]], (int)data[1], (int)data[2], Graphics.TOP | Graphics.LEFT, transform, getRotation(false), ReferencePixel, ZoomFactor, ghostAlpha);
                                    if (data[3] + TRAIL_MS < java.lang.system.currentTimeMillis())
                                        trails.removeElement(data);
                                }
                            }
                            // Entry layout {frame number, x, y, time in ms}, the same in all three
                            // trail modes.
                            long[] ghostEntry = new long[4];
                            ghostEntry[0] = currentframe;
                            ghostEntry[1] = (int)getX();
                            ghostEntry[2] = (int)getY();
                            ghostEntry[3] = java.lang.system.currentTimeMillis();
                            trails.addElement(ghostEntry);
                            break;
                        // Gathers stored positions plus the current one and, once more than four
                        // are stored, stamps the current frame along a Catmull-Rom curve through
                        // the oldest, middle and current points with additive blending.
                        case TRAIL_TRAIL:
                            var trailCopy = (System.Collections.ArrayList)trails.Clone();
                            if (trails != null)
                            {
                                int k = 0;
                                Microsoft.Xna.Framework.Vector2[] trailPoints = new Microsoft.Xna.Framework.Vector2[trailCopy.Count + 1];
                                foreach (long[] data in trailCopy)
                                {
                                    trailPoints[k] = new Microsoft.Xna.Framework.Vector2(data[1], data[2]);
                                    if (data[3] + TRAIL_MS < java.lang.system.currentTimeMillis())
                                        trails.removeElement(data);
                                    k++;
                                }
                                trailPoints[k] = new Microsoft.Xna.Framework.Vector2(getX(), getY());
                                g.setBlendMode(Graphics.BLEND_ADDITIVE);
                                if (k > 4)
                                {
                                    // Steps a by 0.05 up to about 1.1, so roughly twenty stamps
                                    // are drawn per paint.
                                    for (float a = 0.0f; a <= 1.1; a += 0.05f)
                                    {
                                        var smoothpoint = Microsoft.Xna.Framework.Vector2.CatmullRom(
                                           trailPoints[0],                    //prev
                                         trailPoints[(int)Math.Ceiling(k / 2.0)],   //actual
                                         trailPoints[k],  //next
                                          trailPoints[k],   //double next (gives challenge)
                                           a);
                                        // Alpha grows along the curve: at AlphaFactor 255 and a =
                                        // 0.5 the stamp gets 255 * 0.4 * 0.5 = 51.
                                        byte stampAlpha = (byte)(AlphaFactor * 0.4f * a);
                                        g.drawImage(pics[currentframe], (int)smoothpoint.X, (int)smoothpoint.Y, Graphics.TOP | Graphics.LEFT, transform, getRotation(false), ReferencePixel, ZoomFactor, stampAlpha);
                                    }
                                }
                                // Additive blending is switched back so later draws use normal
                                // alpha blending.
                                g.setBlendMode(Graphics.BLEND_ALPHABLEND);
                            }
                            long[] trailEntry = new long[4];
                            trailEntry[0] = currentframe;
                            trailEntry[1] = (int)getX();
                            trailEntry[2] = (int)getY();
                            trailEntry[3] = java.lang.system.currentTimeMillis();
                            trails.addElement(trailEntry);
                            break;
                        // Same as TRAIL_TRAIL but with 0.1 steps and alpha up to about a tenth of
                        // AlphaFactor, giving a fainter and sparser trail.
                        case TRAIL_TRAIL_LIGHT:
                            var lightTrailCopy = (System.Collections.ArrayList)trails.Clone();
                            if (trails != null)
                            {
                                int k2 = 0;
                                Microsoft.Xna.Framework.Vector2[] lightTrailPoints = new Microsoft.Xna.Framework.Vector2[lightTrailCopy.Count + 1];
                                foreach (long[] data in lightTrailCopy)
                                {
                                    lightTrailPoints[k2] = new Microsoft.Xna.Framework.Vector2(data[1], data[2]);
                                    if (data[3] + TRAIL_MS < java.lang.system.currentTimeMillis())
                                        trails.removeElement(data);
                                    k2++;
                                }
                                lightTrailPoints[k2] = new Microsoft.Xna.Framework.Vector2(getX(), getY());
                                g.setBlendMode(Graphics.BLEND_ADDITIVE);
                                if (k2 > 4)
                                {
                                    for (float a = 0.0f; a <= 1.1; a += 0.1f)
                                    {
                                        var smoothpoint = Microsoft.Xna.Framework.Vector2.CatmullRom(
                                           lightTrailPoints[0],                    //prev
                                         lightTrailPoints[(int)Math.Ceiling(k2 / 2.0)],   //actual
                                         lightTrailPoints[k2],  //next
                                          lightTrailPoints[k2],   //double next (gives challenge)
                                           a);
                                        // At AlphaFactor 255 and a = 1 the stamp gets 25.
                                        byte stampAlpha = (byte)(AlphaFactor * 0.1f * a);
                                        g.drawImage(pics[currentframe], (int)smoothpoint.X, (int)smoothpoint.Y, Graphics.TOP | Graphics.LEFT, transform, getRotation(false), ReferencePixel, ZoomFactor, stampAlpha);
                                    }
                                }
                                g.setBlendMode(Graphics.BLEND_ALPHABLEND);
                            }
                            long[] lightTrailEntry = new long[4];
                            lightTrailEntry[0] = currentframe;
                            lightTrailEntry[1] = (int)getX();
                            lightTrailEntry[2] = (int)getY();
                            lightTrailEntry[3] = java.lang.system.currentTimeMillis();
                            trails.addElement(lightTrailEntry);
                            break;
                        default:
                            break;
                    }
                }
                foreach (spriteComponent component in components_overlapped)
                {
                    //CALCULATE A VECTOR INSIDE THE SPRITE FROM THE POINT OF REFERENCE PIXEL AND
                    // ROTATE IT, THEN USE THIS VECTOR FOR COMPUTE THE DISPLACEMENT OF THE COMPONENT
                    double RAD = Microsoft.Xna.Framework.MathHelper.ToRadians(rotation);
                    // Rotates the component's offset from the reference pixel by the sprite's
                    // angle: an offset of (10, 0) at 90 degrees becomes (0, 10), which is then
                    // added to the sprite's position.
                    float x1 = (float)((component.position.X - ReferencePixel.X) * Math.Cos(RAD) - (component.position.Y - ReferencePixel.Y) * Math.Sin(RAD));
                    float y1 = (float)((component.position.X - ReferencePixel.X) * Math.Sin(RAD) + (component.position.Y - ReferencePixel.Y) * Math.Cos(RAD));
                    component.thesprite.setPosition((x1 + tx), (y1 + ty));
                    component.thesprite.setRotation(rotation);
                    // Painting the component runs its own update() as well, so its gravity and
                    // collision settings apply after it has been placed.
                    component.thesprite.paint(g);
                    //THE COMPONENT IS ANIMATED TOGETHER WITH THE PARENT SPRITE
                    component.thesprite.nextFrame();
                }

                // Only this main draw receives theFX.
                g.drawImage(pics[currentframe], tx, ty, Graphics.TOP | Graphics.LEFT, transform, rotation, ReferencePixel, ZoomFactor, AlphaFactor, theFX);

                // The previous sequence entry is drawn over the current frame at half alpha, which
                // softens frame changes.
                if (frameInterpolation && !resetHistory)
                    g.drawImage(pics[prevframe], tx, ty, Graphics.TOP | Graphics.LEFT, transform, rotation, ReferencePixel, ZoomFactor, (byte)(AlphaFactor / 2), theFX);

                // Advancing after drawing means the next paint shows the new frame.
                if (autoNext)
                    nextFrame();

                // Handled after the main draw so these components appear on top of the sprite.
                foreach (spriteComponent component in components_overlaps)
                {
                    // THE COMPONENT NEEDS TO DISPLACED SEPARATELY
                    //CALCULATE A VECTOR INSIDE THE SPRITE FROM THE POINT OF REFERENCE PIXEL AND
                    //ROTATE IT, THEN USE THIS VECTOR FOR COMPUTE THE DISPLACEMENT OF THE COMPONENT
                    double RAD = Microsoft.Xna.Framework.MathHelper.ToRadians(rotation);
                    float x1 = (float)((component.position.X - ReferencePixel.X) * Math.Cos(RAD) - (component.position.Y - ReferencePixel.Y) * Math.Sin(RAD));
                    float y1 = (float)((component.position.X - ReferencePixel.X) * Math.Sin(RAD) + (component.position.Y - ReferencePixel.Y) * Math.Cos(RAD));
                    component.thesprite.setPosition((x1 + tx), (y1 + ty));
                    component.thesprite.setRotation(rotation);
                    component.thesprite.paint(g);
                    //THE COMPONENT IS ANIMATED TOGETHER WITH THE PARENT SPRITE
                    component.thesprite.nextFrame();
                }
            }
            #endregion
        }

        /* BASIC BOUNDING BOX CHECK THAT IGNORES_TRANSFORM */
        private bool check4boundingBoxCollision(Sprite s)
        {
            // Both rectangles are world-space axis-aligned bounds of the transformed collision
            // rectangles, so rotation makes them larger.
            var rect = getCollisionRectangle(true);
            var rect2 = s.getCollisionRectangle(true);
            return rect.Intersects(rect2);
        }

        /// <summary>
        /// If either sprite has sprite collisions off, the result is false, but s is still added to
        /// lastObjectCollision when the boxes overlap, so contact is visible without a collision
        /// response.
        /// </summary>
        public bool collidesWith(Sprite s, bool pixelLevel)
        {
            pixelLevel &= !PixelCollisionDisabled;
            if (!isEnabledSpritesCollision() || !s.isEnabledSpritesCollision())
            {
                if (check4boundingBoxCollision(s))
                    lastObjectCollision.Add(s);
                return false;
            }
            if (pixelLevel)
                return collidesWith(s, pixelLevel, false).collides;
            else //just boxes
                return check4boundingBoxCollision(s);
        }

        /// <summary>
        /// Checks boxes through the public overload first and only then runs the pixel test of this
        /// sprite's current frame against s's current frame; on a hit the normal also goes into
        /// collisionsNormal.
        /// </summary>
        private collisionInfo collidesWith(Sprite s, bool pixelLevel, bool fast)
        {
            C.clear();
            if (!s.isVisible() || !isVisible())
                return C;
            if (collidesWith(s, false))
            {
                // The new collisionInfo from IntersectPixels replaces C; with fast set the scan
                // stops at the first overlapping pixel.
                C = IntersectPixels(spriteTransform, getWidth(), getHeight(), pics_pixels[getFrameSequence()[getFrame()]],
                    s.spriteTransform, s.getWidth(), s.getHeight(), s.getPixelData(),
                    Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, fast);
                if (C.collides)
                {
                    collisionsNormal.Add(C.normal);
                    C.obj = s;
                }
            }
            return C;
        }

        /// <summary>
        /// Uses the collision-colour settings stored on the sprite; a null layer reports no
        /// collision.
        /// </summary>
        public bool collidesWith(TiledLayer t, bool pixelLevel)
        {
            if (t == null)
                return false;
            pixelLevel &= !PixelCollisionDisabled;
            return collidesWith(t, pixelLevel, isGivenCollisionColor, collisionColor).collides;
        }

        /// <summary>
        /// Turns the world collision rectangle into a range of cell indices, clamps it to the layer
        /// and tests only non-empty cells (value not 0). The pixel mode averages normal, quantity
        /// and position over the cells hit; the box mode returns at the first cell that intersects.
        /// Only the sprite's visibility is checked, not the layer's.
        /// </summary>
        public collisionInfo collidesWith(TiledLayer t, bool pixelLevel, bool givenColor, Microsoft.Xna.Framework.Graphics.Color color)
        {
            C.clear();
            pixelLevel &= !PixelCollisionDisabled;
            // check if layer or sprite are invisible
            if (!isVisible())
                return C;

            // get the boundary to check collision
            Microsoft.Xna.Framework.Rectangle rect = getCollisionRectangle(true);

            // find tile positions of the 4 corners of the boundary
            int leftTileX = (rect.X - (int)t.getX()) / t.getCellWidth();
            // Cell indices come from integer division: with the layer at 0 and 32-pixel cells,
            // rect.X = 70 gives column 2, and a right edge at 110 gives column 3.
            int topTileY = (rect.Y - (int)t.getY()) / t.getCellHeight();
            int rightTileX = (rect.X - (int)t.getX() + rect.Width) / t.getCellWidth();
            int bottomTileY = (rect.Y - (int)t.getY() + rect.Height) / t.getCellHeight();

            // make nothing happens if sprite outside the area of layer
            if (leftTileX < 0) leftTileX = 0;
            if (rightTileX >= t.getColumns()) rightTileX = t.getColumns() - 1;
            if (topTileY < 0) topTileY = 0;
            if (bottomTileY >= t.getRows()) bottomTileY = t.getRows() - 1;

            // collidesWith by pixel level will be only for sprite
            // collidesWith cell by cell
            if (pixelLevel)
            {
                // Number of cells with a pixel hit, used to average the summed results.
                int times = 0;
                for (int i = leftTileX; i <= rightTileX; i++)
                    for (int j = topTileY; j <= bottomTileY; j++)
                        if (t.getCell(i, j) != 0)
                        {
                            // World placement of this cell, so IntersectPixels can map sprite
                            // pixels into it.
                            var thistransform = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(new Microsoft.Xna.Framework.Vector2(t.getX() + i * t.getCellWidth(), t.getY() + j * t.getCellHeight()), 0.0f));

                            var r = IntersectPixels(spriteTransform, getWidth(), getHeight(), pics_pixels[getFrameSequence()[getFrame()]],
                                thistransform, t.getCellWidth(), t.getCellHeight(), t.getPixelData(i, j), givenColor ? color : Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, false);
                            if (r.collides)
                            {
                                C.normal += r.normal;
                                C.quantity += r.quantity;
                                C.position += r.position;
                                collisionsNormal.Add(r.normal);
                                times++;
                                // Keeps the last cell hit as {tile value, column, row}; update
                                // sets it back to null.
                                lastTileCollision = new int[] { t.getCell(i, j), i, j };
                            }
                        }

                if (times > 0)
                {
                    C.collides = true;
                    // The sums are divided by the number of cells hit, so a result is the average
                    // per cell rather than the total.
                    C.position /= times;
                    C.quantity /= times;
                    C.normal /= times;
                    return C;
                }
                C.clear();
                return C;
            }
            else
            {
                C.clear();
                for (int i = leftTileX; i <= rightTileX; i++)
                    for (int j = topTileY; j <= bottomTileY; j++)
                        if (i >= 0 && i < t.getColumns() && j >= 0 && j < t.getRows() && t.getCell(i, j) != 0)
                        {
                            if (getCollisionRectangle(true).Intersects(new Microsoft.Xna.Framework.Rectangle((int)t.getX() + i * t.getCellWidth(), (int)t.getY() + j * t.getCellHeight(), t.getCellWidth(), t.getCellHeight())))
                            {
                                C.collides = true;
                                return C;
                            }
                        }
                C.clear();
                return C;
            }
        }

        /* PIXEL_LEVEL COLLISION CHECK */

        public Microsoft.Xna.Framework.Graphics.Color[] getPixelData()
        {
            // Pixels of the frame shown now, found through the active sequence.
            return pics_pixels[getFrameSequence()[getFrame()]];
        }

        /// <summary>
        /// Indexed by frame number directly, bypassing the sequence.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Color[] getPixelData(int absoluteFrame)
        {
            return pics_pixels[absoluteFrame];
        }

        private void resetCollisionNormal()
        {
            collisionsNormal.Clear();
        }

        /// <summary>
        /// Mean of the normals gathered since update last cleared them, made unit length: (1,0) and
        /// (0,1) give about (0.707, 0.707). With no normals the zero vector is returned; normals
        /// that cancel out give NaN from Normalize.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 getCollisionNormal()
        {
            var ret = Microsoft.Xna.Framework.Vector2.Zero;
            if (collisionsNormal == null || collisionsNormal.Count == 0)
            {
                return ret;
            }
            foreach (var v in collisionsNormal)
            {
                ret = Microsoft.Xna.Framework.Vector2.Add(ret, v);
            }
            ret /= collisionsNormal.Count;
            ret.Normalize();
            return ret;
        }

        /// <summary>
        /// Walks A's local collision rectangle clipped to B's bounds, maps each A pixel into B with
        /// one step vector per axis, and counts pixels where both alphas are non-zero and, unless
        /// color is TransparentBlack, B's pixel is that colour. With fast set, the first hit
        /// returns at once. Each call returns a new collisionInfo, so callers can
        /// add up or keep several.
        /// </summary>
        private collisionInfo IntersectPixels(Microsoft.Xna.Framework.Matrix transformA, int widthA, int heightA,
                                     Microsoft.Xna.Framework.Graphics.Color[] dataA,
                                     Microsoft.Xna.Framework.Matrix transformB, int widthB, int heightB,
                                     Microsoft.Xna.Framework.Graphics.Color[] dataB, Microsoft.Xna.Framework.Graphics.Color color, bool fast)
        {
            collisionInfo result = new collisionInfo();
            int hitPixels = 0;
            // A field rather than a local, so the sum left by the latest call stays readable until
            // update resets it.
            averageIntersectionPoint = Microsoft.Xna.Framework.Vector2.Zero;
            Microsoft.Xna.Framework.Rectangle bounds = getCollisionRectangle(true);
            // The normal is measured from the hit area toward this point, the centre of this
            // sprite's world collision box.
            var centerOfElement = new Microsoft.Xna.Framework.Vector2(bounds.Center.X, bounds.Center.Y);
            hitPoints.Clear();
            var transformAToB = transformA * Microsoft.Xna.Framework.Matrix.Invert(transformB);
            var transformBToA = transformB * Microsoft.Xna.Framework.Matrix.Invert(transformA);

            // Calculate the bounding rectangle of B in the coordinate system of A
            Microsoft.Xna.Framework.Rectangle boundsA = getCollisionRectangle(false);
            Microsoft.Xna.Framework.Rectangle boundsB = new Microsoft.Xna.Framework.Rectangle(0, 0, widthB, heightB);
            Microsoft.Xna.Framework.Rectangle rectangleAInB = CalculateBoundingRectangle(boundsB, transformBToA);

            // Find the rectangle surrounding the intersection of A and B
            Microsoft.Xna.Framework.Rectangle intersect = Microsoft.Xna.Framework.Rectangle.Intersect(boundsA, rectangleAInB);
            // No overlap of the two areas means no pixel needs to be tested.
            if (intersect.IsEmpty)
            {
                result.clear();
                return result;
            }
            // Compute vectors that cross B-space scanlines between A-space
            // pixel lines because its easier to iterate though B this way.
            Microsoft.Xna.Framework.Vector2 stepX = Microsoft.Xna.Framework.Vector2.TransformNormal(Microsoft.Xna.Framework.Vector2.UnitX, transformAToB);
            // TransformNormal ignores translation, so these are the distances one A pixel moves in
            // B; with both sprites unrotated at zoom 1 they are (1,0) and (0,1).
            Microsoft.Xna.Framework.Vector2 stepY = Microsoft.Xna.Framework.Vector2.TransformNormal(Microsoft.Xna.Framework.Vector2.UnitY, transformAToB);

            // Calculate where the first pixel of A lands in B space.
            Microsoft.Xna.Framework.Vector2 yPosInB = Microsoft.Xna.Framework.Vector2.Transform(new Microsoft.Xna.Framework.Vector2(intersect.Left, intersect.Top),
                                                            transformAToB);

            // Walk intersection rows.
            for (int yA = intersect.Top; yA < intersect.Bottom; yA++)
            {
                Microsoft.Xna.Framework.Vector2 posInB = yPosInB;

                // Walk intersection columns
                for (int xA = intersect.Left; xA < intersect.Right; xA++)
                {
                    int xB = (int)Math.Round(posInB.X);
                    // Rounds to the nearest B pixel, so slight rotations still sample whole
                    // pixels.
                    int yB = (int)Math.Round(posInB.Y);

                    // A pixels that map outside B are skipped rather than read.
                    if (0 <= xB && xB < widthB && 0 <= yB && yB < heightB)
                    {
                        // If both pixels aren't completely transparent,
                        Microsoft.Xna.Framework.Graphics.Color colorA = dataA[xA + yA * widthA];
                        Microsoft.Xna.Framework.Graphics.Color colorB = dataB[xB + yB * widthB];

                        // A TransparentBlack colour argument means any opaque B pixel counts; any
                        // other colour must match the B pixel exactly.
                        if (colorA.A != 0 && colorB.A != 0 && (color.Equals(Microsoft.Xna.Framework.Graphics.Color.TransparentBlack) || colorB.Equals(color)))
                        {
                            {
                                // World position of the A pixel, gathered for the average hit
                                // point.
                                var inside = Microsoft.Xna.Framework.Vector2.Transform(new Microsoft.Xna.Framework.Vector2(xA, yA), transformA);
                                hitPoints.Add(inside);
                                averageIntersectionPoint += inside;
                                hitPixels++;

                                if (fast)
                                {
                                    // Only one pixel has been hit at this point, so the average is
                                    // that pixel and the normal points from it to the centre.
                                    var fastNormal = Microsoft.Xna.Framework.Vector2.Subtract(centerOfElement, averageIntersectionPoint / hitPixels);
                                    fastNormal.Normalize();
                                    return new collisionInfo() { collides = true, position = inside, normal = fastNormal, quantity = hitPixels };
                                }
                            }
                        }
                    }
                    // Move to the next pixel in the row
                    posInB += stepX;
                }
                // Move to the next pixel in the column
                yPosInB += stepY;
            }
            if (hitPixels > 0)
            {
                averageIntersectionPoint /= hitPixels;
                Microsoft.Xna.Framework.Vector2 normal;
                if (hitPixels == 1)
                {
                    normal = Microsoft.Xna.Framework.Vector2.Subtract(centerOfElement, averageIntersectionPoint);
                    normal.Normalize();
                }
                else
                {
                    // The signs come from the centre-minus-average direction and the magnitudes
                    // from the line between the first and last hit, swapped to make it
                    // perpendicular. Hits from (0,10) to (20,10) with the centre above at y = 0
                    // give normal2 = (-1,0), a negative normal1.Y, and a normal of (0,-1).
                    var normal1 = Microsoft.Xna.Framework.Vector2.Subtract(centerOfElement, averageIntersectionPoint);
                    normal1.Normalize();
                    var normal2 = Microsoft.Xna.Framework.Vector2.Subtract(hitPoints[0], hitPoints[hitPoints.Count - 1]);
                    normal2.Normalize();
                    normal = new Microsoft.Xna.Framework.Vector2(Math.Sign(normal1.X) * Math.Abs(normal2.Y), Math.Sign(normal1.Y) * Math.Abs(normal2.X));
                    normal.Normalize();
                }
                result.clear();
                result.collides = true;
                result.position = averageIntersectionPoint;
                result.normal = normal;
                result.quantity = hitPixels;
                return result;
            }

            result.clear();
            return result;
        }

        /// <summary>
        /// Axis-aligned bounds of the four transformed corners, truncated to int: a 10x20 rectangle
        /// at the origin rotated 90 degrees has corners spanning x -20..0 and y 0..10, giving
        /// Rectangle(-20, 0, 20, 10).
        /// </summary>
        public static Microsoft.Xna.Framework.Rectangle CalculateBoundingRectangle(Microsoft.Xna.Framework.Rectangle rectangle, Microsoft.Xna.Framework.Matrix transform)
        {
            // Get all four corners in local space
            Microsoft.Xna.Framework.Vector2 leftTop = new Microsoft.Xna.Framework.Vector2(rectangle.Left, rectangle.Top);
            Microsoft.Xna.Framework.Vector2 rightTop = new Microsoft.Xna.Framework.Vector2(rectangle.Right, rectangle.Top);
            Microsoft.Xna.Framework.Vector2 leftBottom = new Microsoft.Xna.Framework.Vector2(rectangle.Left, rectangle.Bottom);
            Microsoft.Xna.Framework.Vector2 rightBottom = new Microsoft.Xna.Framework.Vector2(rectangle.Right, rectangle.Bottom);

            // Transform all four corners into work space
            Microsoft.Xna.Framework.Vector2.Transform(ref leftTop, ref transform, out leftTop);
            Microsoft.Xna.Framework.Vector2.Transform(ref rightTop, ref transform, out rightTop);
            Microsoft.Xna.Framework.Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
            Microsoft.Xna.Framework.Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

            // Find the minimum and maximum extents of the rectangle in world space
            Microsoft.Xna.Framework.Vector2 min = Microsoft.Xna.Framework.Vector2.Min(Microsoft.Xna.Framework.Vector2.Min(leftTop, rightTop),
                                       Microsoft.Xna.Framework.Vector2.Min(leftBottom, rightBottom));
            Microsoft.Xna.Framework.Vector2 max = Microsoft.Xna.Framework.Vector2.Max(Microsoft.Xna.Framework.Vector2.Max(leftTop, rightTop),
                                       Microsoft.Xna.Framework.Vector2.Max(leftBottom, rightBottom));

            // Return that as a rectangle
            return new Microsoft.Xna.Framework.Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        /// <summary>
        /// Coordinates are local to one frame, before any transform.
        /// </summary>
        public void defineCollisionRectangle(int x, int y, int width, int height)
        {
            collisionRectangle = new Microsoft.Xna.Framework.Rectangle(x, y, width, height);
        }

        public void defineCollisionRectangle(Microsoft.Xna.Framework.Rectangle r)
        {
            collisionRectangle = r;
        }

        /// <summary>
        /// With transformed set, the rectangle is mapped through spriteTransform and its world
        /// axis-aligned bounds are returned.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle getCollisionRectangle(bool transformed)
        {
            if (!transformed)
                return collisionRectangle;
            else
                return CalculateBoundingRectangle(collisionRectangle, spriteTransform);
        }


        /// <summary>
        /// Truncated position plus the stored offset refX.
        /// </summary>
        public int getRefPixelX()
        {
            return (int)getX() + refX;
        }

        public int getRefPixelY()
        {
            return (int)getY() + refY;
        }

        /// <summary>
        /// Does not rebuild spriteTransform; the new pivot takes effect at the next position,
        /// rotation or zoom change.
        /// </summary>
        public void defineReferencePixel(int x, int y)
        {
            refX = x;
            refY = y;
            ReferencePixel = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        /// <summary>
        /// Only TRANS_MIRROR changes the reflection plane; other values are stored and passed to
        /// drawImage but leave reflect as it is, so a mirror set earlier stays in the matrix.
        /// </summary>
        public void setTransform(int transf)
        {
            transform = transf;
            switch (transform)
            {
                case TRANS_MIRROR:
                    reflect = new Microsoft.Xna.Framework.Plane(new Microsoft.Xna.Framework.Vector4(1.0f, 0.0f, 0.0f, 0.0f));
                    updateTransform();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets pivot, rotation, zoom and alpha, then cuts the sheet row by row into frames,
        /// making a texture and a pixel array for each. The frame count is (width / frameWidth) *
        /// (height / frameHeight): a 256x64 sheet of 32x32 frames gives 8 * 2 = 16, and frame 9
        /// comes from column 1, row 1, at offset (32, 32).
        /// </summary>
        public void setImage(Image image, int frameWidth, int frameHeight)
        {
            // The pivot vector is reset but refX and refY are kept.
            ReferencePixel = new Microsoft.Xna.Framework.Vector2(0, 0);
            // This reads image before the null check below, so a null image fails here.
            NameOfImage = image.Name;
            pic = image;
            rotation = 0.0f; ZoomFactor = 1.0f;
            AlphaFactor = 255;
            if (rawWidth != frameWidth || rawHeight != frameHeight)
            {

                rawWidth = frameWidth;
                rawHeight = frameHeight;
                setWidth(frameWidth);
                setHeight(frameHeight);
                defineCollisionRectangle(0, 0, frameWidth, frameHeight);

            }

            // The old frame count decides below whether an existing custom sequence survives.
            int previousSize = rawFrameCount;
            if (image != null)
            {
                rawFrameCount = image.getWidth() / rawWidth * (image.getHeight() / rawHeight);
            }
            else
            {
                rawFrameCount = frames;
            }


            pics = new Image[rawFrameCount];
            pics_pixels = new Microsoft.Xna.Framework.Graphics.Color[rawFrameCount][];

            for (int i = 0; i < rawFrameCount; i++)
            {
                int columns = image.getWidth() / frameWidth;

                int column = i % columns;
                int row = i / columns;

                var offX = frameWidth * column;
                var offY = frameHeight * row;

                pics_pixels[i] = new Microsoft.Xna.Framework.Graphics.Color[frameWidth * frameHeight];
                var rectangle = new Microsoft.Xna.Framework.Rectangle(offX, offY, frameWidth, frameHeight);
                image.GetData(0, rectangle, pics_pixels[i], 0, frameWidth * frameHeight);
                pics[i] = new Image(image.GraphicsDevice, frameWidth, frameHeight, image.LevelCount, image.TextureUsage, image.Format);
                pics[i].SetData(pics_pixels[i]);
            }
            isSliced = true;

            // If the frame count did not grow, a custom sequence is kept; if it grew, the custom
            // sequence is dropped and playback restarts at index 0.
            if (rawFrameCount <= previousSize)
            {
                if (customFrameSequence == null)
                {
                    setRawFrameSequence();
                }
            }
            else
            {
                customFrameSequence = null;
                setRawFrameSequence();
                currentFrameIndex = 0;
            }
        }

        private void setRawFrameSequence()
        {
            rawFrameSequence = new int[getRawFrameCount()];
            for (int i = 0; i < getRawFrameCount(); i++)
            {
                rawFrameSequence[i] = i;
            }
        }

        public int getRawFrameCount()
        {
            return rawFrameCount;
        }

        public int[] getFrameSequence()
        {
            return customFrameSequence != null ? customFrameSequence : rawFrameSequence;

        }

        public int getFrameSequenceLength()
        {
            return getFrameSequence().GetLength(0);
        }

        /// <summary>
        /// Wraps the stored index: index 5 in a four-entry sequence gives 1.
        /// </summary>
        public int getFrame()
        {
            return currentFrameIndex % getFrameSequenceLength();

        }

        /// <summary>
        /// Advances and wraps the index. On a -1 entry it steps back, so {0,1,2,-1} plays 0, 1, 2
        /// and then stays on 2; a -2 entry does the same and also hides the sprite, which makes
        /// paint return early from then on.
        /// </summary>
        public void nextFrame()
        {
            if (frameInterpolation)
            {
                if (counter++ % Interval < Interval - 1)
                    return;
            }
            // Pre-increment then wrap: in a four-entry sequence, index 3 moves to 0.
            currentFrameIndex = ++currentFrameIndex % getFrameSequenceLength();
            int nextFrame = getFrameSequence()[currentFrameIndex];
            if (nextFrame == -1) //Bounce whichever reaches
            {
                prevFrame();
            }
            if (nextFrame == -2) //End of animation
            {
                prevFrame(); // Stay on last frame
                setVisible(false); //Hides Sprite in next cycle
            }
        }

        /// <summary>
        /// Stepping back from 0 wraps to the last entry of the active sequence.
        /// </summary>
        public void prevFrame()
        {
            currentFrameIndex--;
            if (currentFrameIndex < 0)
            {
                currentFrameIndex = getFrameSequenceLength() - 1;
            }
        }

        /// <summary>
        /// Negative values become 0; larger values are not clamped here, as getFrame wraps them.
        /// </summary>
        public void setFrame(int sequenceIndex)
        {
            if (sequenceIndex < 0)
            {
                sequenceIndex = 0;
            }
            currentFrameIndex = sequenceIndex;
        }

        /// <summary>
        /// Copies the array, so later changes by the caller do not affect playback; null goes back
        /// to the identity sequence, and both cases restart at index 0.
        /// </summary>
        public void setFrameSequence(int[] sequence)
        {
            currentFrameIndex = 0;
            if (sequence == null)
            {
                customFrameSequence = null;
                setRawFrameSequence();
            }
            else
            {
                customFrameSequence = new int[sequence.GetLength(0)];
                Array.Copy(sequence, 0, customFrameSequence, 0, sequence.GetLength(0));
            }
        }

        /// <summary>
        /// Collects sprites whose world collision box meets this one's, then pixel-tests each,
        /// storing every hit in lastObjectCollisionInfo and taking the hit sprite's ELASTICITY.
        /// Returns the last sprite hit, or null. Sprites with collisions off get a non-colliding
        /// entry naming them and never register a hit here.
        /// </summary>
        private object collidesWith(bool fast)
        {
            if (lmanager == null) return null;
            lastObjectCollision.Clear();
            lastObjectCollisionInfo.Clear();
            Sprite lastHit = null;
            Microsoft.Xna.Framework.Rectangle rect;
            rect = getCollisionRectangle(true);
            // The layer scan runs once per tick, as update clears checkDone and nearObj; later
            // calls in the same tick reuse nearObj even after the sprite has moved.
            if (!this.checkDone && nearObj.Count == 0)
            {
                foreach (Layer layer in lmanager)
                {
                    Microsoft.Xna.Framework.Rectangle layerBounds = layer.getBaseRectangle();

                    if (rect.Intersects(layerBounds))
                    {
                        System.Type ancestor = layer.GetType().BaseType;
                        System.Type type = layer.GetType();
                        if (ancestor == SPRITETYPE || type == SPRITETYPE)
                        {
                            Sprite spr = (Sprite)layer;
                            if (spr != null && !Equals(spr))
                            {
                                Microsoft.Xna.Framework.Rectangle spriteBounds = spr.getCollisionRectangle(true);
                                if (rect.Intersects(spriteBounds))
                                {
                                    nearObj.Add(spr);
                                }
                            }
                        }
                    }
                }
                checkDone = true;
            }
            foreach (Sprite sprite in nearObj)
            {
                if (sprite != null && !Equals(sprite) && !sprite.isEnabledSpritesCollision())
                {
                    collisionInfo info = new collisionInfo();
                    info.collides = false;
                    info.obj = sprite;
                    lastObjectCollisionInfo.Add(info);
                }
                if (sprite != null && !Equals(sprite))
                {
                    collisionInfo result = collidesWith(sprite, true, fast);
                    if (result.collides)
                    {
                        // The list keeps this result; later tests fill a new C.
                        C = new collisionInfo();
                        lastObjectCollisionInfo.Add(result);
                        lastHit = sprite;
                        // The bounce in doPhysics multiplies by this, so the last sprite hit in a
                        // tick sets the remote factor.
                        REMOTEELASTICITY = sprite.ELASTICITY;
                    }
                }
            }

            return lastHit;
        }

        /// <summary>
        /// Sprites with collisions disabled whose boxes touched this one; update starts a new list
        /// each tick.
        /// </summary>
        public System.Collections.Generic.List<Object> lastObjectCollisionDetected()
        {
            return lastObjectCollision;
        }

        /// <summary>
        /// Results of the latest sprite scan, including the non-colliding entries for disabled
        /// sprites.
        /// </summary>
        public System.Collections.Generic.List<collisionInfo> lastObjectCollisionDetectedInfo()
        {
            return lastObjectCollisionInfo;
        }

        /// <summary>
        /// {tile value, column, row} of the last tile hit this tick, or null.
        /// </summary>
        public int[] lastTileCollisionDetected()
        {
            return lastTileCollision;
        }

        /// <summary>
        /// Resolves the move that update() has already made. On overlap with the collision layer or
        /// a nearby sprite it steps back one unit at a time along the velocity until clear. Without
        /// applyPhysics it then slides forward again, deflecting speed on each contact, until the
        /// lost distance is regained, and backs off after rounding. With applyPhysics it bounces.
        /// Every physicChain callback runs at the end.
        /// </summary>
        private void environmentPhisycs(bool pentest)
        {
            var m = new Microsoft.Xna.Framework.Vector2(getXspeed(), getYspeed());
            var mnorm = m;
            mnorm.Normalize();
            // Zero speed normalizes to NaN, so there is nothing to resolve, and the physics chain
            // does not run either.
            if (float.IsNaN(mnorm.X) || float.IsNaN(mnorm.Y))
                return;
            // Truncated length of the move: speed (3,4) gives 5, and the back-off loop then takes
            // at most 6 unit steps.
            float distance2cover = (int)m.Length();
            float distanceLeft = distance2cover;
            //to cut the length of dx,dy vector, avoiding object passes through walls

            nearObj.Clear();

            // The non-short-circuit | runs both the tile and the sprite tests, so both sets of
            // collision records are filled.
            bool collides = collidesWith(collision_layer, true) | (collidesWith(true) != null);
            if (collides)
            {
                while (collides && distanceLeft >= 0)
                {
                    distanceLeft -= mnorm.Length();
                    Move(-mnorm.X, -mnorm.Y); //walk until there is no collision

                    collides = collidesWith(collision_layer, true) | (collidesWith(true) != null);
                }

                if (distanceLeft < 0)
                    distanceLeft = 0;

                // The sliding pass runs only without physics and only when some distance was lost.
                if (!applyPhysics && distanceLeft < distance2cover) //compensate distance lost when impact
                {
                    //sliding walls

                    Microsoft.Xna.Framework.Vector2 backOff = mnorm;

                    bool stop = false;
                    while (distanceLeft < distance2cover && !stop)
                    {
                        Move(mnorm.X, mnorm.Y);
                        distanceLeft += Math.Abs(mnorm.Length());
                        if (collidesWith(collision_layer, true) || (collidesWith(true) != null))
                        {
                            Microsoft.Xna.Framework.Vector2 normal = getCollisionNormal();
                            float oldXspeed = xspeed, oldYspeed = yspeed;
                            // Each speed axis is pushed along the normal by its own size: xspeed
                            // -3 against a normal with X = 1 becomes 0.
                            xspeed += (Math.Abs(xspeed)) * normal.X;
                            yspeed += (Math.Abs(yspeed)) * normal.Y;
                            // A deflection that would speed the sprite up beyond its original
                            // motion is undone.
                            if (m.Length() < new Microsoft.Xna.Framework.Vector2(xspeed, yspeed).Length())
                            {
                                xspeed = oldXspeed;
                                yspeed = oldYspeed;
                            }
                            mnorm = new Microsoft.Xna.Framework.Vector2(xspeed, yspeed);
                            // Sliding stops once the remaining speed is below 0.25 per step.
                            if (Math.Abs(mnorm.Length()) < 0.25)
                                stop = true;
                            if (Math.Abs(mnorm.Length()) > 1.00)
                                mnorm.Normalize();
                            if (float.IsNaN(mnorm.X) || float.IsNaN(mnorm.Y))
                                stop = true;
                            Move(normal.X, normal.Y);
                        }

                    }

                    {


                        // Positions are rounded up, then the sprite backs away along the original
                        // direction until no collision remains.
                        setPosition((float)Math.Ceiling(getX()), (float)Math.Ceiling(getY()));
                        while (collidesWith(collision_layer, true) || (collidesWith(true) != null))
                        {
                            Move(-backOff.X, -backOff.Y);
                        }
                    }
                }
            }
            if (pentest)
            {
                Move(-m.X, -m.Y);
                return;
            }

            // The distance passed on is how far the sprite was walked back.
            if (applyPhysics)
                doPhysics(pongStyle, (int)(distance2cover - distanceLeft));

            if (physicchain != null)
                foreach (Action<Sprite> a in physicchain)
                {
                    a(this);
                }
        }
        /// <summary>
        /// Candidate sprites near this one, filled by the scan in collidesWith(bool) and reused
        /// during the tick.
        /// </summary>
        System.Collections.Generic.List<Sprite> nearObj;
        bool checkDone = false;//flag to identify if scan is already done
        //parameters can be changed by the modifier method
        System.Collections.Generic.List<Object> lastObjectCollision = new System.Collections.Generic.List<Object>();
        System.Collections.Generic.List<collisionInfo> lastObjectCollisionInfo;
        int[] lastTileCollision;
        /// <summary>
        /// Called by doPhysics after the bounce; setting modifierResult to true there restores the
        /// speed from before the bounce.
        /// </summary>
        Action<Sprite> modifier;
        /// <summary>
        /// Callbacks run at the end of each environmentPhisycs pass, after any bounce.
        /// </summary>
        System.Collections.Generic.List<Action<Sprite>> physicchain;
        public bool modifierResult = false;
        /// <summary>
        /// When set, doPhysics rounds the normal to whole components before reflecting.
        /// </summary>
        public bool pongStyle = false;

        public void setModifier(Action<Sprite> act)
        {
            modifier = act;
        }

        //this chain can only be readed and not modified, its used in coordination
        // with multiLayerManager
        public void physicChain(Action<Sprite> act)
        {
            if (physicchain == null)
                physicchain = new System.Collections.Generic.List<Action<Sprite>>();
            physicchain.Add(act);
        }

        /// <summary>
        /// Reflects the speed about the averaged collision normal and rescales it to |v| *
        /// ELASTICITY * REMOTEELASTICITY; speed (4,-3) against normal (0,1) with both factors 1
        /// becomes (4,3). The sprite is then pushed along the normal by the distance it lost.
        /// </summary>
        private void doPhysics(bool pongStyle, int distance2cover)
        {
            // Cleared first so that only the modifier called in this pass can ask for the old
            // speed.
            modifierResult = false;
            var normal = getCollisionNormal();

            float oldXspeed = xspeed, oldYspeed = yspeed;

            if (normal != Microsoft.Xna.Framework.Vector2.Zero)
            {
                if (pongStyle)
                {
                    // Rounding turns a normal such as (0.9, 0.3) into (1, 0), so bounces follow
                    // the axes.
                    normal.X = (float)Math.Round(normal.X); normal.Y = (float)Math.Round(normal.Y);
                    normal.Normalize();
                }

                Microsoft.Xna.Framework.Vector2 velocity = new Microsoft.Xna.Framework.Vector2(oldXspeed, oldYspeed);
                float newSpeed = velocity.Length() * ELASTICITY * REMOTEELASTICITY;

                var reflected = Microsoft.Xna.Framework.Vector2.Reflect(velocity, normal);
                reflected.Normalize();
                reflected *= newSpeed;
                xspeed = reflected.X;
                yspeed = reflected.Y;
            }
            //elastic collision against anything, remote object could modify elasticity
            Move(normal.X * distance2cover,
               normal.Y * distance2cover);


            if (modifier != null) modifier(this);

            if (modifierResult)
            {
                xspeed = oldXspeed; yspeed = oldYspeed;
            }
        }

        //method from CLDC midlet
        public float getXspeed()
        {
            // Also repairs the field itself, so a NaN left by a failed normalization is removed
            // here.
            if (float.IsNaN(xspeed) || float.IsInfinity(xspeed))
                xspeed = 0.0f;
            return xspeed;
        }

        public void setXspeed(float xspeed)
        {
            // Only NaN is replaced; infinite values are stored and cleared later by the getters.
            if (float.IsNaN(xspeed)) xspeed = 0.0f;
            this.xspeed = xspeed;
        }

        public float getYspeed()
        {
            if (float.IsNaN(yspeed) || yspeed == float.PositiveInfinity || yspeed == float.NegativeInfinity)
                yspeed = 0.0f;
            return yspeed;
        }

        public void setYspeed(float yspeed)
        {
            if (float.IsNaN(yspeed)) yspeed = 0.0f;
            this.yspeed = yspeed;
        }

        /// <summary>
        /// Divides by slowDownFactor and resets it: with factor 2, Move(6, 0) moves 3, and the next
        /// Move is full size. setPosition then rebuilds the transform.
        /// </summary>
        public void Move(float dx, float dy)
        {
            dx /= slowDownFactor;
            dy /= slowDownFactor;
            slowDownFactor = 1;
            float x = getX() + dx;
            float y = getY() + dy;
            this.setPosition(x, y);
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so calls made through a Layer reference
        /// skip the transform rebuild.
        /// </summary>
        public new void setPosition(float x, float y)
        {
            base.setPosition(x, y);
            this.updateTransform();
        }

        /// <summary>
        /// Displacement per tick, in pixels, applied by update through Move.
        /// </summary>
        protected float xspeed, yspeed;
        /// <summary>
        /// One tick of motion: gravity, then a move by the current speed, a reset of last tick's
        /// collision records, and then either full resolution in environmentPhisycs or detection
        /// only against the tile layer and nearby sprites.
        /// </summary>
        public virtual void update()
        {
            if (applyGravity)
            {
                yspeed += GRAVITY / slowDownFactor;
                // Only downward speed is capped; upward speed has no limit here.
                if (yspeed / TERMINALFACTOR > GRAVITY)
                    yspeed = GRAVITY * TERMINALFACTOR;
                // Passing through the setters replaces NaN values before the move.
                setYspeed(yspeed);
                setXspeed(xspeed);
            }
            Move(xspeed, yspeed);
            // Clears last tick's collision records so that the getters report only this tick.
            collisionsNormal.Clear(); lastObjectCollision = new System.Collections.Generic.List<Object>();
            lastTileCollision = null;
            lastObjectCollisionInfo = new System.Collections.Generic.List<collisionInfo>();
            averageIntersectionPoint = Microsoft.Xna.Framework.Vector2.Zero;
            checkDone = false;
            nearObj.Clear();
            if (applyEnvCollisions)
                environmentPhisycs(false);
            else
                if (isEnabledSpritesCollision())
                {
                    // Detection only: fills lastTileCollision, collisionsNormal and
                    // lastObjectCollisionInfo without moving the sprite.
                    collidesWith(collision_layer, true);
                    collidesWith(true);
                }
        }

        //EXPORT TO MODIFIER METHODS ALLOWING CINETIC ENERGY ETC. :::::::::::::::::::::::::::::::::::::::
        private double cineticEnergy;
        /// <summary>
        /// Unit direction used by cineticUpdate, set through setSpeedVector.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 speedVector;
        private float preserveCineticEnergy;
        /// <summary>
        /// Upper limit applied by setCineticEnergy.
        /// </summary>
        private double maxCineticEnergy = 24;

        /// <summary>
        /// Speed is direction times energy: direction (0.6, 0.8) with energy 10 gives speed (6, 8).
        /// </summary>
        private void cineticUpdate()
        {
            Microsoft.Xna.Framework.Vector2 vf = Microsoft.Xna.Framework.Vector2.Multiply(speedVector, (float)cineticEnergy);
            this.setXspeed(vf.X);
            this.setYspeed(vf.Y);
            doCineticUpdate = false;
        }

        /// <summary>
        /// Only an upper bound is applied: 30 becomes 24, while negative values pass and reverse
        /// the direction.
        /// </summary>
        public void setCineticEnergy(double e)
        {
            if (e > maxCineticEnergy)
                e = maxCineticEnergy;
            cineticEnergy = e;
            cineticUpdate();
        }

        /// <summary>
        /// Returns the length of the current speed, not the stored energy, so it follows changes
        /// made by gravity and bounces.
        /// </summary>
        public double getCineticEnergy()
        {
            var vf = new Microsoft.Xna.Framework.Vector2(this.getXspeed(), this.getYspeed());
            return vf.Length();
        }

        /// <summary>
        /// A zero vector normalizes to NaN, which the speed setters then turn into 0.
        /// </summary>
        public void setSpeedVector(Microsoft.Xna.Framework.Vector2 v)
        {
            v.Normalize();
            speedVector = v;
            cineticUpdate();
        }

        /// <summary>
        /// Built from the current speed, so at zero speed the components come out NaN.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 getSpeedVector()
        {
            var vf = new Microsoft.Xna.Framework.Vector2(this.getXspeed(), this.getYspeed());
            vf.Normalize();
            return vf;
        }

        /// <summary>
        /// paint applies cineticUpdate before drawing while this is set; cineticUpdate clears it.
        /// </summary>
        bool doCineticUpdate;

        public void setDebugString(String d)
        {
            debugString = d;
        }

        string debugString;
    }
}
