/*
 * Implements a MIDP-style Graphics API on top of an XNA GraphicsDeviceManager, drawing through a
 * SpriteBatch, shader effects and render targets. Most drawing and some state calls do not draw at
 * once: they store a closure in drawActions, with the current translation and clip already
 * applied. The matching Do* methods do the work when those closures run, and they need a
 * SpriteBatch that has been begun, since many of them call End and Begin on it. Colour, global
 * alpha, shadow, zoom and mask settings are shared state that the Do* methods read when they run.
 * paintOnBuffer and releaseBuffer form a stack of off-screen render targets whose results are
 * composited back, with optional zoom, shadow and a magnified area.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Sasquatch.helpers;
using Sasquatch.fx;
using javax.microedition.lcdui.game;
namespace javax.microedition.lcdui
{
    public class Graphics : GraphicsDeviceManager
    {
        /// <summary>
        /// Screen size, reset by the constructor; used to turn pixel positions into 0..1 shader
        /// coordinates.
        /// </summary>
        public  static int SCREENSIZEW = GameConstants.ScreenW;
        public  static int SCREENSIZEH = GameConstants.ScreenH;

        /// <summary>
        /// Anchor bit flags in MIDP style, meant to be combined with bitwise OR.
        /// </summary>
        public  const int TOP = 1 << 4; //16
        public  const int LEFT = 1 << 2; //4
        public  const int RIGHT = 1 << 3; //8
        public  const int BOTTOM = 1 << 5;
        public  const int HCENTER = 1;
        public  const int VCENTER = 1 << 1;
        public  const int BASELINE = (1 << 6);

        /// <summary>
        /// Read by DoSetBlendMode; BLEND_NONE only records the mode and leaves the running batch as
        /// it is.
        /// </summary>
        public  const int BLEND_NONE = 0;
        public  const int BLEND_ADDITIVE = 1;
        public  const int BLEND_ALPHABLEND = 2;

        /// <summary>
        /// After DoSetColor, COLOR keeps only the RGB bits and ALPHA keeps the top byte on its own.
        /// </summary>
        private uint COLOR = 0xFF000000;
        private byte ALPHA = 255;
        public int player = 0;

        private int BLENDMODE = BLEND_ALPHABLEND;
        private int NEWBLENDMODE = BLEND_ALPHABLEND;
        
        /// <summary>
        /// theColor is the tint actually drawn with: RGB from COLOR and alpha ALPHA times
        /// GlobalALPHA. OMBRA is the text shadow colour.
        /// </summary>
        private Color theColor = Color.White;
        private Color OMBRA = Color.Black;

        /// <summary>
        /// Scales the alpha of colours, images and shadows. It changes only when a recorded
        /// setAlpha action runs, not when setAlpha is called.
        /// </summary>
        float GlobalALPHA = 1f;

        //TRANSLATE VARs
        private int translateX = 0;
        /// <summary>
        /// Offsets added to coordinates when a draw is recorded, so a later translate does not move
        /// draws already queued.
        /// </summary>
        private int translateY = 0;

        //Sprite hOBJ
        private SpriteBatch spriteBatch;
        static private BloomComponent bloom;
        
        /// <summary>
        /// Shared by every instance and must be set before use: Geom2dFx by setRectangleShading and
        /// DoDrawRoundRect, maskFx by masked draws and releaseBuffer.
        /// </summary>
        static private Effect Geom2dFx;
        static private Effect dummyFx;
        static private Effect spriteFx;
        static private Effect maskFx;

        bool SHADOW = false;

        bool BLUR = false;
        int BLUR_PASS = 0;
        int BLUR_PASSES = 0;

        //area zoom
        float globalZoom = 1f;

        /// <summary>
        /// Area zoom settings, used by the next releaseBuffer that paints and then switched off
        /// there.
        /// </summary>
        Rectangle sourceAreaZ;
        Rectangle destAreaZ;
        bool enableAreaZoom = false;
        bool superimpose = false;
        byte DIMMER = 0;

        //cose aggiunte per multiply blend
        Blend savedSourceBlend, savedDestinationBlend;
        bool multiplyBlendEnabled = false;
        /// <summary>
        /// Mask image and position, read when recorded draws run rather than when they are
        /// recorded.
        /// </summary>
        Image MaskingTexture = null;
        Vector2 MaskPosition = new Vector2(0,0);
        bool activateMask = false;

        /// <summary>
        /// Queue of recorded draw and state actions, filled in call order. It holds 8192 entries;
        /// one more append before lastDrawAction is reset throws IndexOutOfRangeException.
        /// </summary>
        public Action[] drawActions = new Action[8192];
        public int lastDrawAction = 0;

        //multiple buffers
        private static int clipX = 0;
        private static int clipY = 0;        
        private static int clipW = GameConstants.ScreenW;        
        private static int clipH = GameConstants.ScreenH;
        /// <summary>
        /// Instance copy of the clip. The clip fields above are static, so every instance, and each
        /// constructor call, writes the values that getClipX and the other getters return.
        /// </summary>
        private Rectangle clipRectangle;        
        static Image dummyGeometryBuffer=null;
        static Texture2D dummyRect;
        /// <summary>
        /// Render targets for nested buffers: while buffer2use is d &gt; 0, drawing goes into
        /// renderBuffer[d].
        /// </summary>
        private List<RenderTarget2D> renderBuffer = null;
        List<Texture2D> renderBufferTexture = new List<Texture2D>(3);
        private RenderTarget2D fxBuffer = null;
        /// <summary>
        /// Nesting depth of paintOnBuffer calls not yet matched by releaseBuffer.
        /// </summary>
        private int buffer2use = 0;

        /// <summary>
        /// Sets the back-buffer size, full-screen mode and vsync preferences on the device manager,
        /// then resets zoom, alpha and the clip to the full screen.
        /// </summary>
        public Graphics(Microsoft.Xna.Framework.Game cl)
            : base(cl) 
        {
            PreferredBackBufferHeight = GameConstants.BackBufferH;
            PreferredBackBufferWidth = GameConstants.BackBufferW;
            SCREENSIZEW = GameConstants.ScreenW;
            SCREENSIZEH = GameConstants.ScreenH;
            IsFullScreen = GameConstants.IsFullScreen;
            SynchronizeWithVerticalRetrace = true;

            // Image keeps this content manager and device manager in static state, so the most
            // recently constructed Graphics is the one Image uses.
            Image.setContentManager(cl.Content);
            Image.setGraphicsDeviceManager(this);

            // The clip is static, so constructing an instance also resets the clip seen by any
            // other instance.
            clipX = 0;
            clipY = 0;
            clipW = GameConstants.ScreenW;
            clipH = GameConstants.ScreenH;

            globalZoom = 1f;
            GlobalALPHA = 1f;
            clipRectangle = new Rectangle(clipX, clipY, clipW, clipH);
        }



        public static void init(GraphicsDevice g) 
        {           
             // Screen-sized image used by DoDrawRoundRect as a full-screen quad that the geometry
             // shader paints on.
             dummyGeometryBuffer = Image.createImage(SCREENSIZEW, SCREENSIZEH, 0xFFFFFF, 0);

             // A 1x1 white texture: stretched and tinted with theColor, it draws solid rectangles
             // and lines.
             dummyRect = new Texture2D(g, 1, 1);
             dummyRect.SetData(new Color[] { Color.White });
        }

        public static void setFX(BloomComponent c)
        {           
            
           bloom = c;
        }

        public static void setGeometryFX(Effect c)
        {
            Geom2dFx = c;
            // pixsize is the size of one pixel in 0..1 coordinates, e.g. (1/320, 1/240) on a
            // 320x240 screen.
            Geom2dFx.Parameters["pixsize"].SetValue(new Vector2(1f/SCREENSIZEW, 1f/SCREENSIZEH));
        }

        public static void setDummyFX(Effect c)
        {
            dummyFx = c;
        }

        public static void setSpriteFX(Effect  c)
        {           
            spriteFx = c;
        }

        public static void setMaskFX(Effect c)
        {
            maskFx = c;
        }

        public static Effect getSpriteFX() 
        {
            return spriteFx;
        }

         public void setBlendMode(int B)
        {                       
            // Only recorded; the batch restarts in the new mode when the action runs, in order
            // with the draws around it.
            drawActions[lastDrawAction] = delegate { DoSetBlendMode(B); };
            lastDrawAction++;                       
        }

        /// <summary>
        /// Ends and begins the batch so sprites queued under the old mode are drawn before the
        /// switch; the batch must already be begun.
        /// </summary>
        public void DoSetBlendMode(int B)
        {
            BLENDMODE = B;
            if (BLENDMODE == BLEND_ALPHABLEND)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            }
            if (BLENDMODE == BLEND_ADDITIVE)
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive);
            }
        }
        //-------- AND NOW START THOSE AWESOME METHODS ---------        
        public void setColor(uint c)
        {
            // Applied now, so getColor returns the new value at once, and also recorded, so draws
            // run later use the colour that was current when they were recorded.
            DoSetColor(c);
            drawActions[lastDrawAction] = delegate { DoSetColor(c); };
            lastDrawAction++;
        }

        private void DoSetColor(uint c)
        {
            // Example: 0x80FF8000 gives COLOR 0xFF8000 and ALPHA 128; with GlobalALPHA 0.5
            // theColor becomes (255, 128, 0, 64).
            COLOR = c & 0x00FFFFFF;
            ALPHA = (byte)((c & 0xFF000000) >> 24);
            // The shadow colour is grey 32, with alpha 160 scaled by GlobalALPHA.
            OMBRA = new Color(32, 32, 32, (byte)(160f * GlobalALPHA));
            // GlobalALPHA is kept in 0..1, so the byte casts do not overflow.
            byte alpha = (byte)(ALPHA * GlobalALPHA);
            byte red = (byte)((COLOR & 0xFF0000) / 0x10000);
            byte green = (byte)((COLOR & 0xFF00) / 0x100);
            byte blue = (byte)((COLOR & 0xFF));
            theColor = new Color(red, green, blue, alpha);
        }

        public uint getColor() 
        {
            return COLOR;
        }

        public void setSpriteBatch(SpriteBatch sB)
        {
            spriteBatch = sB;
        }

        /// <summary>
        /// Uses spriteBatch.GraphicsDevice, so setSpriteBatch must come first. The two 1x1 textures
        /// let renderBufferTexture be indexed at 0 and 1 until the buffers fill them.
        /// </summary>
        public void setFrameBuffers(List<RenderTarget2D> bb)
        {
            renderBuffer = bb;
            renderBufferTexture.Add(new Texture2D(spriteBatch.GraphicsDevice, 1, 1));
            renderBufferTexture.Add(new Texture2D(spriteBatch.GraphicsDevice, 1, 1));
        }

        public void translate(int x, int y) {
            // Runs at once and is not recorded: only draws recorded after this call are shifted.
            DoTranslate(x, y);
        }

        public void DoTranslate(int x, int y) 
        {
            translateX += x;
            translateY += y;
        }

        public int getTranslateX() 
        {            
            return translateX;            
        }

        public int getTranslateY()
        {
            return translateY;
        }
        //------------- Image
        public void setShadow(bool val) 
        {
            // Set now but read when recorded draws run, so any queued draw run while the flag is
            // set gets a shadow.
            SHADOW = val;
        }        

        public void setBlur(bool val, int passes, int pass) 
        {
            BLUR = val;
            BLUR_PASS = pass;
            BLUR_PASSES = passes;
        }

        public void setZoom(float z)
        {
            // Read when recorded images run and added to each image's own zoom there.
            this.globalZoom = z;
        }

        public void setAreaZoom(int sx, int sy, int sw, int sh, int dx, int dy, int dw, int dh, byte dimmer)
        {
            // A dimmer above zero makes releaseBuffer also paint the whole buffer tinted grey at
            // that level; zero leaves only the magnified area.
            enableAreaZoom = true;
            if (dimmer > 0)
                superimpose = true;
            if (dimmer == 0)
                superimpose = false;

            DIMMER = dimmer;

            this.sourceAreaZ = new Rectangle(sx,sy,sw,sh);
            this.destAreaZ = new Rectangle(dx, dy, dw, dh);
        }

        public void setAlpha(float a) 
        {
            // Only recorded; the alpha changes when the action runs, between the draws recorded
            // around it.
            drawActions[lastDrawAction] = delegate { DoSetAlpha(a); };
            lastDrawAction++;
        }

        public void setMultiplyBlend(bool a)
        {
            // Recorded like setAlpha, so it changes blending between the draws recorded around it.
            drawActions[lastDrawAction] = delegate { DoSetMultiplyBlend(a); };
            lastDrawAction++;
        }

        public void DoSetAlpha(float a)
        {
            // Clamping to 0..1 keeps the alpha products in DoSetColor and DoDrawImage within a
            // byte.
            if (a > 1) { a = 1; }
            if (a < 0) { a = 0; }
            GlobalALPHA = a;
        }

        /// <summary>
        /// Restarts the batch so sprites queued under the old blend state are flushed before
        /// SourceBlend changes. Turning it off restores the blend saved by an earlier call with true.
        /// </summary>
        public void DoSetMultiplyBlend(bool a) 
        {
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (a)
            {
                //Save the RenderState so we can revert to it later
                savedSourceBlend = spriteBatch.GraphicsDevice.RenderState.SourceBlend;
                savedDestinationBlend = spriteBatch.GraphicsDevice.RenderState.DestinationBlend;

                //This is where the magic happens!
                spriteBatch.GraphicsDevice.RenderState.SourceBlend = Blend.DestinationColor;
            }
            else
            {
                spriteBatch.GraphicsDevice.RenderState.SourceBlend = savedSourceBlend;
                spriteBatch.GraphicsDevice.RenderState.DestinationBlend = savedDestinationBlend;
            }
            multiplyBlendEnabled = a;
        }

        public void drawImage(Texture2D img, int x, int y, int anchor)
        {
            // The 255 goes into the transformation slot; it matches no mapped case, so the image
            // draws unflipped at full alpha.
            drawImage(img, x, y, anchor, 255);
        }

        public void drawImage(Texture2D img, int x, int y, int anchor, Effect fx)
        {
            // Same defaults as above, plus the given effect, which sends the draw down
            // DoDrawImage's effect path.
            drawImage(img, x, y, anchor, 255, 0f, new Vector2(0,0), 1, 255, fx);
        }


        public void drawImage(Texture2D img, int x, int y, int anchor, int transformation)
        {            
            drawImage(img, x, y, anchor, transformation, 0, new Vector2(0,0), 1f, 255);
        }

        public void drawImage(Texture2D img, int x, int y, int anchor, int transformation, float rot, Vector2 refP, float ZoomFactor, byte alpha)
        {
            drawImage(img, x, y, anchor, transformation, rot, refP, ZoomFactor, alpha, null);
        }

        public void setMaskTexture(Image mask, int x, int y) 
        {
            // Stored at once rather than recorded, so every masked draw run afterwards uses the
            // mask and position set last.
            MaskingTexture = mask;
            MaskPosition = new Vector2(x,y);
            if (mask != null)
                activateMask = true;
            else
                activateMask = false;
        }

        public void setMaskTexture(Image mask)
        {
            setMaskTexture(mask,0,0);
            if (mask != null)
                activateMask = true;
            else
                activateMask = false;
        }

        /// <summary>
        /// Applies the translation, captures the translated clip and skips images lying wholly off
        /// screen, then records the real draw.
        /// </summary>
        public void drawImage(Texture2D texture, int x, int y, int anchor, int transformation, float rot, Vector2 refP, float ZoomFactor, byte alpha, Effect fx)
        {
            x += translateX;
            y += translateY;
            Rectangle theclip = clipRectangle;
            theclip.X += translateX;
            theclip.Y += translateY;

            // The test uses the texture's own size with no zoom or reference point: e.g. x = -70
            // with width 64 gives -6 < 0, so nothing is recorded.
            if (x + texture.Width < 0 || x > GameConstants.ScreenW)
                return;
            if (y + texture.Height < 0 || y > GameConstants.ScreenH)
                return;
            
            // The closure keeps x, y and the clip as they are now; colour, alpha, zoom, shadow and
            // mask are read only when it runs.
            drawActions[lastDrawAction] = delegate { DoDrawImage(texture, x, y, anchor, transformation, rot, refP, ZoomFactor, alpha, fx, theclip); };
            lastDrawAction++;
        }

        public void DoDrawImage(Texture2D texture, int x, int y, int anchor, int transformation, float rot, Vector2 refP, float ZoomFactor, byte alpha, Effect fx, Rectangle cliprect)
        {
            // The per-draw zoom and the global zoom are added around 1: 1.5 with a global 1.2
            // draws at 1.7.
            ZoomFactor = ZoomFactor + globalZoom - 1f;
            float rotation = MathHelper.ToRadians(rot);
            SpriteEffects spriteTransformation = SpriteEffects.None;
            Color drawColor = new Color(theColor.R, theColor.G, theColor.B, (byte)(alpha * GlobalALPHA));

            // The shadow is grey 64, with alpha 120 scaled by GlobalALPHA.
            Color Shadow = new Color(64, 64, 64, (byte)((120 * GlobalALPHA)));

            // Only TRANS_ROT180, TRANS_ROT270, TRANS_MIRROR and TRANS_MIRROR_ROT180 are mapped;
            // every other value draws unflipped.
            switch (transformation)
            {
                case Sprite.TRANS_ROT180:
                    spriteTransformation = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    break;
                case Sprite.TRANS_ROT270:
                    spriteTransformation = SpriteEffects.None;
                    break;
                case Sprite.TRANS_MIRROR:
                    spriteTransformation = SpriteEffects.FlipHorizontally;
                    break;
                case Sprite.TRANS_MIRROR_ROT180:
                    spriteTransformation = SpriteEffects.FlipVertically;
                    break;
            }

            // Scissoring is switched on for the device here, not only on the effect path below.
            base.GraphicsDevice.RenderState.ScissorTestEnable = true;
            
            // The source rectangle is clipped in screen space and moved back to texture space. For
            // a 64x64 texture at x = 10 with refP 0 and clip X = 30, the intersection starts at 30
            // and is 44 wide; back in the texture it starts at 20, and drawPos.X becomes 30.
            Rectangle clippato = new Rectangle(0, 0, texture.Width, texture.Height);
            
            if (rot != 0)
            {
                // For rotated sprites a clip edge at 0 is pushed out by 255 pixels, so corners
                // that swing above or left of the screen are not cut.
                if (cliprect.X == 0)
                {
                    cliprect.X = -255;
                    cliprect.Width += 255;
                }
                if (cliprect.Y == 0)
                {
                    cliprect.Y = -255;
                    cliprect.Height += 255;
                }
            }
            
            clippato.Offset(x - (int)refP.X, y - (int)refP.Y);
            if (clippato.Width < 0) { clippato.Width = 0; }
            if (clippato.Height < 0) { clippato.Height = 0; }

            Rectangle.Intersect(ref clippato, ref cliprect, out clippato);
            clippato.Offset(-x + (int)refP.X, -y + (int)refP.Y);
            Vector2 drawPos = new Vector2(x, y);            
            Vector2 shadowPos = new Vector2(x + 4, y + 4);
            // The shadow is drawn 4 pixels down and right from the unshifted position, before
            // drawPos takes the clip offset.
            if (SHADOW)
                spriteBatch.Draw(texture, shadowPos, clippato, Shadow, rotation, refP, ZoomFactor, spriteTransformation, 0);
                
            drawPos.X += clippato.X;
            drawPos.Y += clippato.Y;

            // The mask goes in texture slot 1 and its placement and the sprite's placement go to
            // maskFx in pixels, so the shader can line them up.
            if (activateMask && MaskingTexture != null)
            {
                spriteBatch.GraphicsDevice.Textures[1] = MaskingTexture;

                maskFx.Parameters["mx"].SetValue(MaskPosition.X);
                maskFx.Parameters["my"].SetValue(MaskPosition.Y);
                maskFx.Parameters["mw"].SetValue((float)MaskingTexture.getWidth());

                maskFx.Parameters["mh"].SetValue((float)MaskingTexture.getHeight());

                maskFx.Parameters["tx"].SetValue((float)x);
                maskFx.Parameters["ty"].SetValue((float)y);
                maskFx.Parameters["tw"].SetValue((float)texture.Width);
                maskFx.Parameters["th"].SetValue((float)texture.Height);

                maskFx.Parameters["alpha"].SetValue(alpha / 255f);
            }
            else
            {
                // With no mask image the flag is cleared, so a later setMaskTexture call is needed
                // to mask again.
                activateMask = false;
            }
            

            // With no effect and no mask the sprite simply joins the running batch.
            if (fx == null && !activateMask)
                spriteBatch.Draw(texture, drawPos, clippato, drawColor, rotation, refP, ZoomFactor, spriteTransformation, 0);
            else
            {
                //salviamo lo stato attivo (gestione ZZZZOOOMMMOOOODDDD)
                bool previousAlphaBlend = spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable;
                bool previousScissorTest = spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable;
                bool previousAlphaTest = spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable;
                                Rectangle previousClipping = spriteBatch.GraphicsDevice.ScissorRectangle;

                
                // Ending the batch first draws the sprites already queued under the old state,
                // before the scissor and alpha settings change.
                spriteBatch.End();

                spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = true;
                
                // On this path the clip is also applied as the device scissor, beyond the clipping
                // of the source rectangle.
                spriteBatch.GraphicsDevice.ScissorRectangle = cliprect;

                spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = true;          // enable transparency
                spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = true;

                // Immediate, so the batch sets its state here and each sprite is drawn at Draw,
                // under the pass then active.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                // Each pass of the effect wraps every pass of the mask effect, so the sprite is
                // drawn passes × mask passes times.
                int numPasses = 1;
                if (fx!=null)
                {
                    fx.Begin();
                    numPasses = fx.CurrentTechnique.Passes.Count;
                }
                for (int i = 0; i < numPasses; i++)
                {
                    if (fx != null) { fx.CurrentTechnique.Passes[i].Begin(); }

                    int MaskingPasses = 1;
                    if (activateMask) 
                    {
                        maskFx.Begin();
                        MaskingPasses = maskFx.CurrentTechnique.Passes.Count;
                    }
                    for (int j = 0; j < MaskingPasses; j++)
                    {
                        if (activateMask)
                            maskFx.CurrentTechnique.Passes[j].Begin();

                        spriteBatch.Draw(texture, drawPos, clippato, drawColor, rotation, refP, ZoomFactor, spriteTransformation, 0);

                        if (activateMask)
                            maskFx.CurrentTechnique.Passes[j].End();
                    }

                    if (activateMask) 
                        maskFx.End();

                    if (fx != null) { fx.CurrentTechnique.Passes[i].End(); }
                }

                if (fx != null) { fx.End(); }
                spriteBatch.End();

                //reripristiniamo lo stato usato per il drawaggio normale
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                // The batch is begun again in the normal mode and the saved device settings are
                // restored, so later sprites draw as before.
                spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = previousAlphaBlend;
                spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = previousScissorTest;
                spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = previousAlphaTest;
                spriteBatch.GraphicsDevice.ScissorRectangle = previousClipping;

                
            }            
        }

        //-----------------
        public void setClip(int x, int y, int width, int height)
        {
            // Runs at once and is not recorded; draws take the clip that is in force when they are
            // recorded.
            DoSetClip(x, y, width, height);
        }

        public void DoSetClip(int x, int y, int width, int height)
        {
            // Moves the clip so that once translated it starts on screen: with translateX 10, x =
            // -20 becomes -10. A width or height below 1 becomes 1.
            if ((x + translateX)<0){x= -translateX;}
            if ((y + translateY) < 0) { y = -translateY; }

            if (width <1) {width = 1;}
            if (height < 1) { height = 1; }

            clipX = x;
            clipY = y;
            clipW = width;
            clipH = height;
            clipRectangle = new Rectangle(x, y, width, height);            
        }

        public int getClipX()
        {
            return clipX;
        }

        public int getClipY()
        {
            return clipY;
        }

        public int getClipWidth()
        {
            return clipW;
        }

        public int getClipHeight()
        {
            return clipH;
        }

        public void clipRect(int x, int y, int width, int height)
        {
            DoClipRect(x, y, width, height);
        }

        public void DoClipRect(int x, int y, int width, int height)
        {
            // Narrows the current clip to its overlap with the new rectangle, then stores it
            // through DoSetClip, which applies the same clamping.
            Rectangle newClip = new Rectangle(x, y, width, height);
            Rectangle oldClip = new Rectangle(clipX, clipY, clipW, clipH);
            Rectangle resizedClip = Utils.Intersection(newClip, oldClip);

            DoSetClip(resizedClip.X, resizedClip.Y, resizedClip.Width, resizedClip.Height);
        }
        //-----------------
        public void setRectangleShading(float value)
        {
            // Changes the shader parameter at once, not in order with recorded draws.
            Geom2dFx.Parameters["n"].SetValue(value); 
        }

        public void fillRect(int x, int y, int w, int h)
        {
            fillRect(x, y, w, h, null);
        }

        public void fillRect(int x, int y, int w, int h, Effect fx)
        {
            // Only the position takes the translation; the size is recorded as given.
            x += translateX;
            y += translateY;
            drawActions[lastDrawAction] = delegate { DoFillRect(x, y, w, h, fx); };
            lastDrawAction++;
        }

        /// <summary>
        /// The white 1x1 texture made by init is drawn tinted with the current colour. The effect
        /// argument is resolved but not used in drawing.
        /// </summary>
        public void DoFillRect(int x, int y, int w, int h, Effect fx)
        {
            if (fx == null)
                fx = dummyFx;

            Rectangle area = new Rectangle(x, y, w, h);
            
            spriteBatch.Draw(dummyRect, area, theColor);
        }
        
        public void fillRoundRect(int x, int y, int w, int h, int r1, int r2)
        {
            // Records a plain fillRect of the same box; r1 and r2 play no part.
            fillRect(x,y,w,h);
        }

        public void drawLine(int x, int y, int x1, int y1)
        {
        }

        public void drawTriangle()
        {
            // Draws a fixed coloured triangle on the device at once, without the batch or the
            // action queue.
            VertexPositionColor[] vertexarray = new VertexPositionColor[3];
            short[] indices = { 0, 1, 2 };

            vertexarray[0].Position = new Vector3(0, 256, 0);
            vertexarray[0].Color = Color.Red;
            vertexarray[1].Position = new Vector3(256, 0, 0);
            vertexarray[1].Color = Color.Green;
            vertexarray[2].Position = new Vector3(0, 0, 0);
            vertexarray[2].Color = Color.Yellow;

            base.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, vertexarray, 0, 3, indices, 0, 1);
        }

        public void drawRect(int x, int y, int w, int h)
        {
            x += translateX;
            y += translateY;
            drawActions[lastDrawAction] = delegate { DoDrawRect(x, y, w, h); };
            lastDrawAction++;
        }

        public void DoDrawRect(int x, int y, int w, int h)
        {            
            // Four 1-pixel strips; the bottom and right ones lie at y + h and x + w, so with x =
            // 10 and w = 5 the right edge is column 15.
            Rectangle top = new Rectangle(x, y, w, 1);
            Rectangle bottom = new Rectangle(x, y + h, w, 1);
            Rectangle left = new Rectangle(x, y, 1, h);
            Rectangle right = new Rectangle(x + w, y, 1, h);


            spriteBatch.Draw(dummyRect, top, theColor);
            spriteBatch.Draw(dummyRect, bottom, theColor);
            spriteBatch.Draw(dummyRect, left, theColor);
            spriteBatch.Draw(dummyRect, right, theColor);
        }

        public void drawRoundRect(int x, int y, int w, int h, int r1, int r2)
        {
            drawRect(x, y, w, h);
        }

        public void DoDrawRoundRect(int x, int y, int w, int h, int r1, int r2, Rectangle cliprect)
        {
            // Sends RGB from COLOR and ALPHA (not GlobalALPHA) to the geometry shader as 0..1
            // values.
            byte red = (byte)((COLOR & 0xFF0000) / 0x10000);
            byte green = (byte)((COLOR & 0xFF00) / 0x100);
            byte blue = (byte)((COLOR & 0xFF));

            Geom2dFx.Begin();
            Geom2dFx.Parameters["r"].SetValue(red / 255f);
            Geom2dFx.Parameters["g"].SetValue(green / 255f);
            Geom2dFx.Parameters["b"].SetValue(blue / 255f);
            Geom2dFx.Parameters["a"].SetValue(ALPHA / 255f);

            // Parameters w and h carry the right and bottom edges, not the size: x = 160, w = 80
            // on a 320-wide screen give x = 0.5 and w = 0.75.
            Geom2dFx.Parameters["x"].SetValue(x / (float)SCREENSIZEW);
            Geom2dFx.Parameters["y"].SetValue(y / (float)SCREENSIZEH);
            Geom2dFx.Parameters["w"].SetValue((x + w) / (float)SCREENSIZEW);
            Geom2dFx.Parameters["h"].SetValue((y + h) / (float)SCREENSIZEH);
            Geom2dFx.Parameters["filled"].SetValue(0f);

            for (int i = 0; i < Geom2dFx.CurrentTechnique.Passes.Count; i++)
            {
                Geom2dFx.CurrentTechnique.Passes[i].Begin();

                // The full-screen image is drawn once per pass; the shader decides which pixels
                // form the outline.
                spriteBatch.Draw(dummyGeometryBuffer, new Vector2(0, 0), Color.White);

                Geom2dFx.CurrentTechnique.Passes[i].End();
            }

            Geom2dFx.End();
        }
        //-----------------
        public void drawString(string s, SpriteFont f, int x, int y)
        {
            drawString(s, f, x, y, Vector2.One,null);
        }

        public void drawString(string s, SpriteFont f, int x, int y, Effect fx)
        {
            drawString(s, f, x, y, Vector2.One, fx);
        }

        public void drawString(StringBuilder s, SpriteFont f, int x, int y, Effect fx)
        {
            drawString(s, f, x, y, Vector2.One, fx);
        }

        public void drawString(string s, SpriteFont f, int x, int y, Vector2 z, Effect fx)
        {
            x += translateX;
            y += translateY;
            // As in drawImage, the clip is captured now, shifted by the translation in force.
            Rectangle theclip = clipRectangle;
            theclip.Offset(translateX, translateY);
            drawActions[lastDrawAction] = delegate { DoDrawString(s, f, x, y, z, fx, theclip); };
            lastDrawAction++;
        }

        public void drawString(StringBuilder s, SpriteFont f, int x, int y, Vector2 z, Effect fx)
        {
            x += translateX;
            y += translateY;
            Rectangle theclip = clipRectangle;
            theclip.Offset(translateX, translateY);
            drawActions[lastDrawAction] = delegate { DoDrawString(s, f, x, y, z, fx, theclip); };
            lastDrawAction++;
        }

        public void DoDrawString(string s, SpriteFont f, int x, int y, Vector2 z, Effect fx, Rectangle cliprct)
        {
            // The fast path is taken only when the clip holds the whole unscaled text box;
            // otherwise the slow path sets the clip as a scissor.
            Vector2 sMeasure = f.MeasureString(s);
            Rectangle stringRect = new Rectangle(x, y, (int)sMeasure.X, (int)sMeasure.Y);
            if (cliprct.Contains(stringRect)) 
            {
                drawStringFast(s, f, x, y, z, fx, cliprct);
            } else{
                drawStringSlow(s, f, x, y, z, fx, cliprct);
                 
            }
        }

        public void DoDrawString(StringBuilder s, SpriteFont f, int x, int y, Vector2 z, Effect fx, Rectangle cliprct)
        {
            Vector2 sMeasure = f.MeasureString(s);
            Rectangle stringRect = new Rectangle(x, y, (int)sMeasure.X, (int)sMeasure.Y);
            if (cliprct.Contains(stringRect))
            {
                drawStringFast(s, f, x, y, z, fx, cliprct);
            }
            else
            {
                // The slow path works on a string, so the builder is converted here.
                drawStringSlow(s.ToString(), f, x, y, z, fx, cliprct);

            }
        }

        private void drawStringSlow(string s, SpriteFont f, int x, int y, Vector2 z, Effect fx, Rectangle rct)
        {
            Vector2 o = Vector2.Zero;

            //salviamo lo stato corrente vuoto (gestione ZZZZOOOMMMOOOODDDD)
            bool previousAlphaBlend = spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable;
            bool previousScissorTest = spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable;
            bool previousAlphaTest = spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable;
                        Rectangle previousClipping = spriteBatch.GraphicsDevice.ScissorRectangle;

            // The batch is ended so text queued earlier is drawn before the scissor and blend
            // settings change.
            spriteBatch.End();
            spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = true;
            spriteBatch.GraphicsDevice.ScissorRectangle = rct;

            spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = true;          // enable transparency
            spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = true;
 
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            Vector2 stringPos = new Vector2(x, y);
            // Shifts the text so scaled text stays in line with the unscaled box: at z = 0.5 and a
            // 100x20 measure the offset is (25, 5).
            stringPos += (Vector2.One - z) * f.MeasureString(s) / 2f;
            if (SHADOW)
                spriteBatch.DrawString(f, s, stringPos + new Vector2(5, 5), OMBRA, 0f, o, z, SpriteEffects.None, 1f);
            
            spriteBatch.DrawString(f, s, stringPos, theColor, 0f, o, z, SpriteEffects.None, 1f);
            spriteBatch.End();

            //reripristiniamo lo stato usato per il drawaggio normale
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = previousAlphaBlend;
            spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = previousScissorTest;
            spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = previousAlphaTest;
            spriteBatch.GraphicsDevice.ScissorRectangle = previousClipping;
        }
        
        private void drawStringFast(string s, SpriteFont f, int x, int y, Vector2 z, Effect fx, Rectangle rct)
        {
            Vector2 o = Vector2.Zero;

            Vector2 stringPos = new Vector2(x, y);
            stringPos += (Vector2.One - z) * f.MeasureString(s) / 2f;
            if (SHADOW)
                spriteBatch.DrawString(f, s, stringPos + new Vector2(5, 5), OMBRA, 0f, o, z, SpriteEffects.None, 1f);
            

            // Without an effect the text joins the running batch with no batch restart.
            if (fx==null)
            {
                spriteBatch.DrawString(f, s, stringPos, theColor, 0f, o, z, SpriteEffects.None, 1f);          
                return;
            }

            //salviamo lo stato corrente vuoto (gestione ZZZZOOOMMMOOOODDDD)
            bool previousAlphaBlend = spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable;
            bool previousScissorTest = spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable;
            bool previousAlphaTest = spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable;
                        Rectangle previousClipping = spriteBatch.GraphicsDevice.ScissorRectangle;


            spriteBatch.End();

            spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = true;

            spriteBatch.GraphicsDevice.ScissorRectangle = rct;

            spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = true;          // enable transparency
            spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            // Immediate, so each string is drawn at DrawString, under the pass then active.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            // The text is drawn once per pass of the effect, each time under that pass.
            fx.Begin();
            
            for (int i = 0; i < fx.CurrentTechnique.Passes.Count; i++)
            {
                fx.CurrentTechnique.Passes[i].Begin();
                

                spriteBatch.DrawString(f, s, stringPos, theColor, 0f, o, z, SpriteEffects.None, 1f);

                fx.CurrentTechnique.Passes[i].End();
            }

            fx.End();
            spriteBatch.End();

            //reripristiniamo lo stato usato per il drawaggio normale
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.GraphicsDevice.RenderState.AlphaBlendEnable = previousAlphaBlend;
            spriteBatch.GraphicsDevice.RenderState.ScissorTestEnable = previousScissorTest;
            spriteBatch.GraphicsDevice.RenderState.AlphaTestEnable = previousAlphaTest;
            spriteBatch.GraphicsDevice.ScissorRectangle = previousClipping;
        }
        private void drawStringFast(StringBuilder s, SpriteFont f, int x, int y, Vector2 z, Effect fx, Rectangle rct)
        {
            Vector2 o = Vector2.Zero;

            Vector2 stringPos = new Vector2(x, y);
            // The builder version draws straight into the running batch, shadow first and then the
            // text, with no scissor change.
            stringPos += (Vector2.One - z) * f.MeasureString(s) / 2f;
            if (SHADOW)
                spriteBatch.DrawString(f, s, stringPos + new Vector2(5, 5), OMBRA, 0f, o, z, SpriteEffects.None, 1f);

            spriteBatch.DrawString(f, s, stringPos, theColor, 0f, o, z, SpriteEffects.None, 1f);            
        }
        //-----------------
        public SpriteBatch getSpriteBatch()
        {
            return spriteBatch;
        }

        public Texture2D paintOnBuffer()
        {
            // Ends the current batch, moves drawing one level deeper and returns the texture of
            // the level just left.
            spriteBatch.End();
            
            // renderBuffer needs at least buffer2use + 2 entries.
            base.GraphicsDevice.SetRenderTarget(0, renderBuffer[buffer2use+1]);

            //takes the renderbuffer as texture to which apply FX renering
            renderBufferTexture[buffer2use] = renderBuffer[buffer2use].GetTexture();

            base.GraphicsDevice.Clear(Color.TransparentBlack);
            base.GraphicsDevice.RenderState.ScissorTestEnable = true;

            spriteBatch.Begin();
            // The depth grows only after the indexes above have used the old value.
            buffer2use++;

            return renderBufferTexture[buffer2use-1];
        }

        public void releaseBuffer(float ZoomFactor)
        {
            releaseBuffer(ZoomFactor, false);
        }

        public Texture2D releaseBuffer(float ZoomFactor, bool donotpaint)
        {            

            // With no open buffer nothing is done and null is returned.
            if (buffer2use <= 0)
                return null;


            spriteBatch.End();
            // Drawing goes back to the parent level, and the level being closed is read as a
            // texture.
            base.GraphicsDevice.SetRenderTarget(0, renderBuffer[buffer2use-1]);

            //takes the renderbuffer as texture to which apply FX renering
            renderBufferTexture[buffer2use] = renderBuffer[buffer2use].GetTexture();

            base.GraphicsDevice.Clear(Color.TransparentBlack);
            

            maskFx.Parameters["correction"].SetValue(1.25f);

            int origx = 0;
            int origy = 0;
            int rotation = 0;
            Vector2 orgPos = new Vector2(origx, origy);
            Vector2 ori = new Vector2(0, 0);
            Rectangle theTexturearea = new Rectangle(0, 0, renderBufferTexture[buffer2use].Width, renderBufferTexture[buffer2use].Height);
            float rot = MathHelper.ToRadians(rotation);
            SpriteEffects spriteTransformation = SpriteEffects.None;
            Color paintingColor = new Color(255, 255, 255, 255);
            Color shadowColor = new Color(25, 25, 25, 180);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The parent's content, saved by paintOnBuffer, is painted back first, untinted and
            // unscaled, since the parent target was cleared above.
            spriteBatch.Draw(renderBufferTexture[buffer2use-1], new Vector2(origx, origy), null, paintingColor, rot, ori, 1f, spriteTransformation, 0);
            
            Vector2 zoomOrigin = new Vector2();
            Vector2 shadowPos = new Vector2(origx + 10, origy + 10);

            // The shadow of the closed level is drawn 10 pixels down and right, even when
            // donotpaint is true.
            if (SHADOW)
            {
                zoomOrigin.X = ori.X - theTexturearea.X + theTexturearea.Width * (ZoomFactor - 1) / 2f;
                zoomOrigin.Y = ori.Y - theTexturearea.Y + theTexturearea.Height * (ZoomFactor - 1) / 2f;
                spriteBatch.Draw(renderBufferTexture[buffer2use], shadowPos, theTexturearea, shadowColor, rot, zoomOrigin, ZoomFactor, spriteTransformation, 0);
            }
            
            // The origin moves by (size × (zoom − 1)) / 2: for width 320 and zoom 1.5 it is 80, so
            // the layer spans x = -120 to 360.
            zoomOrigin.X = ori.X - theTexturearea.X + theTexturearea.Width * (ZoomFactor - 1) / 2f;
            zoomOrigin.Y = ori.Y - theTexturearea.Y + theTexturearea.Height * (ZoomFactor - 1) / 2f;

            if (!donotpaint)
            {
                // Without area zoom the layer is painted plainly; with area zoom it is painted
                // grey-tinted only when a dimmer was given.
                if (!enableAreaZoom)
                {
                    spriteBatch.Draw(renderBufferTexture[buffer2use], orgPos, theTexturearea, paintingColor, rot, zoomOrigin, ZoomFactor, spriteTransformation, 0);
                }
                else if (superimpose)
                {
                    spriteBatch.Draw(renderBufferTexture[buffer2use], orgPos, theTexturearea, new Color(DIMMER,DIMMER,DIMMER, 255), rot, zoomOrigin, ZoomFactor, spriteTransformation, 0);
                }
            }
            
                        

            if (enableAreaZoom && !donotpaint)
            {
                // Swaps in a fixed colour for the frame and restores the previous colour and alpha
                // right after; DoSetColor recomputes theColor with the current GlobalALPHA.
                uint savedColor = COLOR;
                byte savedAlpha = ALPHA;
                DoSetColor(0xC0FEFEFE);
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                // The highlight frame behind the zoomed area is drawn at once, between these batch
                // calls.
                DoFillRect(destAreaZ.X - 10, destAreaZ.Y - 10, destAreaZ.Width + 20, destAreaZ.Height + 20, null);
                DoSetColor(((uint)savedAlpha << 24) | savedColor);
                spriteBatch.End();
                // With blending off, the magnified region from sourceAreaZ fully replaces what
                // lies under destAreaZ.
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                
                spriteBatch.Draw(renderBufferTexture[buffer2use], destAreaZ , sourceAreaZ, paintingColor);
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                // Area zoom applies to this single release; setAreaZoom must be called again for
                // the next one.
                enableAreaZoom = false;
            }
            
            // The returned texture is the closed level's content, read before the depth was
            // decreased.
            buffer2use--;

            
            return renderBufferTexture[buffer2use+1];
        }
    }
}
