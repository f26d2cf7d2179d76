/*
 * Adds tile-grid play to a Sprite. Pixel positions are converted to cells of the attached
 * XTiledLayer to read tile, collision or entity-map values. Movement is clamped at the origin,
 * animation advances on a frame counter, and a blink toggles visibility. Every constructor, and
 * reinit, ends in init, which leaves the entity inactive and hidden until setActive(true) is
 * called.
 */
using System;

using javax.microedition.lcdui.game;
using javax.microedition.lcdui;
using com.RP.tools;
using BRICKS4EVER;
using com.RP.custom.media;



namespace com.RP.custom
{
    public class entity:Sprite
    {
        public static int Yoffset = 0;
        public static bool lastKeyFail = true;
        private bool garbage;
        public bool dead;

        /// <summary>
        /// The direction values are distinct powers of two, so they can be combined as bit flags.
        /// </summary>
        static byte UP = 1;
        static byte LEFT = 2;
        public static byte DOWN = 4;
        


        static byte RIGHT = 8;
        public static byte SLOPELEFT = 16;
        public static byte SLOPERIGHT = 32;

        public bool active;
        public static Random randNum;
        public LayerManager lmanager;

        public int status;
        public int oldstatus;
        public int faction;
        public int frameRate;
        public int nextframe;
        public int framecounter;

        public XTiledLayer layer;
        public XTiledLayer tileslayer;

        
        
        public int direction;
        public int platVelX;
        public int platVelY=-2;

        public int blinkframes;
        public bool blinking;

    public int sourceX;
        public int sourceY;
        public int targetX;
        public int targetY;
        public int type=-1;
        public int Rows;
        public int Columns;

        public bool notified;
        public int rtSlot;

        public int spawnX;
        public int spawnY;

        public int resKEY;

        public int startEnergy;
        public int wstartY;

        public gamesounds gs;

        public bool rendezvous;

        public entity(Image image)
            : base(image, image.getWidth(), image.getHeight())
        {
            init();
        }
        public entity(Image resource, int cols, int rows)
            : base(resource, resource.getWidth() / cols, resource.getHeight() / rows)
        {
            init();
        }
        public entity(String res,Image resource, int frames, int cols, int rows, int[] fs,XTiledLayer lay,int c,int r,LayerManager lm,int type)
            : base(resource, resource.getWidth() / cols, resource.getHeight() / rows)
        {
            layer = lay;
            Columns = c;
            Rows = r;
            lmanager = lm;
            this.type = type;
            base.setFrameSequence(fs);
            init();
        }

        /// <summary>
        /// Takes its image from another entity's sprite and shares that entity's layer and layer
        /// manager.
        /// </summary>
        public entity(entity en, int[] fs, int c, int r,int type):base(en.getSprite())
        {
             
            layer = en.layer;
            Columns = c;
            Rows = r;
            lmanager = en.lmanager;
            this.type = type;
            base.setFrameSequence(fs);
            init();
        }

        /// <summary>
        /// A null resource keeps the current image but still replaces the layer, size, type and
        /// frame sequence.
        /// </summary>
        public void reinit(String res,Image resource, int frames, int cols, int rows,
            int[] fs, XTiledLayer lay, int c, int r,LayerManager lm,int type)
        {

            if (resource != null)
                base.setImage(resource, resource.getWidth() / cols, resource.getHeight() / rows);
            this.layer = lay;
            this.lmanager = lm;
            this.Columns = c;
            this.Rows = r;
            this.type = type;
            base.setFrameSequence(fs);
            init();
        }

        /// <summary>
        /// The only method here that sets tileslayer, so it must be called before
        /// getTileFromPosition.
        /// </summary>
        public void setLayers(XTiledLayer lay)
        {
            layer = lay;
            tileslayer = lay;
            base.setCollisionLayer(lay);
        }

         
        /// <summary>
        /// setActive(false) runs after setGarbage(false), so the entity ends up hidden even though
        /// setGarbage made it visible.
        /// </summary>
        public void init()
        {

            setGarbage(false);
            setActive(false);
            notified = false;
            dead = false;

            frameRate = 4;
            // With frameRate 4 this is 2, so update moves to the next frame on every third call.
            nextframe = 8 / frameRate;
            framecounter = 0;

            if (randNum == null)
                randNum = new Random();

            faction = 0;

            rtSlot = -1;
            spawnX = -1;
            spawnY = -1;

            

            sourceX = 0;
            sourceY = 0;
            targetX = 0;
            targetY = 0;
            
            direction = -1;
        }


        public Sprite getSprite() { return this; }

        /// <summary>
        /// Does nothing while the entity is inactive. Negative results are held at 0, but there is
        /// no limit on the right or bottom.
        /// </summary>
        public void Move(int dx, int dy)
        {
            if (!active) return;
            int x = (int)base.getX() + dx, y = (int)base.getY() + dy;

            if (x < 0)
                x = 0;

            if (y < 0)
                y = 0;

            base.setPosition(x, y);
        }

        /// <summary>
        /// Integer division truncates toward zero. With the layer at x 16 and 32-pixel cells, x 80
        /// gives column 2. A point less than one cell to the left of the layer still gives column 0
        /// rather than -1.
        /// </summary>
        public int getTileFromPosition(int x, int y)
        {
            int cellcol = (x - (int)tileslayer.getX()) / tileslayer.getCellWidth();
            int cellrow = (y - (int)tileslayer.getY()) / tileslayer.getCellHeight();


            if (cellcol < 0 || cellcol >= tileslayer.getColumns())
                return -1;
            if (cellrow < 0 || cellrow >= tileslayer.getRows())
                return -1;

            return tileslayer.getCell(cellcol, cellrow);
        }
        public int getCollisionFromPosition(int x, int y)
        {
            int cellcol = (x - (int)layer.getX()) / layer.getCellWidth();
            int cellrow = (y - (int)layer.getY()) / layer.getCellHeight();


            if (cellcol < 0 || cellcol >= layer.getColumns())
                return -1;
            if (cellrow < 0 || cellrow >= layer.getRows())
                return -1;

            return layer.getCell(cellcol, cellrow);
        }
        /// <summary>
        /// Reads the static gamecanvas.entityMap with the grid size of layer, and returns -1
        /// outside that grid.
        /// </summary>
        public int getEntityFromPosition(int x, int y)
        {
            int cellcol = (x - (int)layer.getX()) / layer.getCellWidth();
            int cellrow = (y - (int)layer.getY()) / layer.getCellHeight();
            if (cellcol < 0 || cellcol >= layer.getColumns())
                return -1;
            if (cellrow < 0 || cellrow >= layer.getRows())
                return -1;
            return gamecanvas.entityMap[cellcol, cellrow];
        }

        /// <summary>
        /// A blink that starts at 20 toggles visibility 21 times, then makes the sprite visible
        /// again on the following call.
        /// </summary>
        public void handleBlink()
        {
            if (blinking)
            {
                if (blinkframes >= 0)
                {
                    blinkframes--;
                    base.setVisible(!base.isVisible());
                }
                else
                {
                    blinking = false;
                    base.setVisible(true);
                }
            }
        }
        /// <summary>
        /// Returns false when the entity is inactive or has type -1. Returns true, and hides it,
        /// when it lies more than two cells outside the view rectangle. Otherwise it animates,
        /// blinks and returns false.
        /// </summary>
        public bool update(int layX, int layY, int lw, int lh)
        {
        
            int scanbounds_X = layer.getCellWidth() * 2;
            int scanbounds_Y = layer.getCellHeight() * 2;
            if (!active)
            {
                base.setVisible(false);
                return false;
            }
            if (type == -1)return false;
            if (base.getX() + base.getWidth() < layX - scanbounds_X ||
                base.getX() > layX + lw + scanbounds_X)
            {
                base.setVisible( false);
                return true;
            }
            if (base.getY() + scanbounds_Y < layY - scanbounds_Y ||
                  base.getY() > layY + lh + scanbounds_Y)
            {
                base.setVisible( false);
                return true;
            }

            if (rendezvous)
            {
                rendezvous = false;
            }

            //Frame sequence based at 8 FPS or refreshes per second.
            if (framecounter >= nextframe)
                {
                    framecounter = 0;
                    // At the last frame of the sequence, status becomes -1 and the frame stays
                    // where it is.
                    if (base.getFrame() >= base.getFrameSequenceLength() - 1)
                    {
                        status = -1;
                    }
                    else base.nextFrame();
                   
                }
            else framecounter++;
            
          handleBlink();
          return false;

        }

        public void setBlink()
        {
            blinkframes = 20;
            blinking = true;
        }

        public void setGarbage(bool garbage)
        {
            this.garbage = garbage;
            base.setVisible(!this.garbage);
        }
        public bool isGarbaged()
        {
            return garbage;
        }

        /// <summary>
        /// Visibility follows the active flag, so activating also shows the sprite.
        /// </summary>
        public void setActive(bool a)
        {
            active = a;
            base.setVisible(a);
        }
        public bool isActive() { return active; }

        

        public void setSounds(gamesounds sounds)
        {
            gs = sounds;
        }





    }
}
