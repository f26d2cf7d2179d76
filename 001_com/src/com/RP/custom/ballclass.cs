/*
 * Drives one ball on a tile playfield. Each game tick, update applies gravity, friction and
 * temporary effects to the ball's speed, moves it, and returns a Stack of hits: one {tile, col,
 * row} entry from the base sprite's last tile collision and one {entity, col, row, distance} entry
 * from the static entity map. Paint draws the explosions and spark particles before the sprite
 * itself. Score, multiplier, explosion list and images are static, so every ball shares them.
 * setImages must run before any ball is built, because the constructors and init read those
 * images.
 */
using System;
using System.Collections.Generic;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Sasquatch.fx;
using Sasquatch.helpers;
using java.util;
using com.RP.tools;

namespace com.RP.custom
{
    public class ballclass:entity
    {

        /// <summary>
        /// Running score shared by all balls. addPoints adds to it and resetPoints clears it.
        /// </summary>
        private static int points = 0;
        /// <summary>
        /// Each entry is an int[4] of {column, row, animation frame, zoom in thousandths}. paint
        /// rebuilds the list every frame.
        /// </summary>
        private static Stack explist = new Stack();
        private static int explosionsPaintedAt = -1;
        public const int STANDARD = 0;
        public const int POWERBALL = 1;
        public const int FIRE = 2;

        public bool glued;
        public int isGluedTo;
        public bool isCloserToTarget;
        public int lastPad;
        

        private int TYPE;

        private int lastcollectedpoints;
        private static int multiplierstatus;
        
        
        //Check if the ball is loosed
        public bool LOOSED;

        /// <summary>
        /// Vertical jitter offsets, doubled before use by Vibrate.
        /// </summary>
        private  static int[] vibratelist = {3,-2,2,-1,-3,4,-3,3,1,-4,-1,1};
        private int icols, irows;
        public static int time;

        //Bonus
        public static int bonus = 0;
        public  bool slowMotion;
        public int slowint;
        public long slowTime;


        private int vibratecounter;
        private int vibYdelta;
        private bool halfspeed;
        public int rebounces;

        private int gluedcounter;
        /// <summary>
        /// Hides the entity counter of the same name. update uses it to time frames, and paint also
        /// increments and wraps it.
        /// </summary>
        private new int framecounter;
        private int accuX;
        private int accuY;

        public static int alphaball = 0;
        //positions
        public int positionintherow;
        public static int [] positionX;
        public static int[] positionY;



        public static int GRAVITY=0;
        public static int RADENTFRICTION = 0;


        public static int getPoints() { return points; }
        /// <summary>
        /// The multiplier is applied when points are added. With multiplier 3, addPoints(10) adds
        /// 30 to the total and records 30 as the last collection.
        /// </summary>
        public void addPoints(int aPoints) { points += aPoints*multiplier; lastcollectedpoints = aPoints * multiplier; }
        /// <summary>
        /// Read-and-clear, so a second call returns 0 until more points are added.
        /// </summary>
        public int getLastCollectedPoints() { int v = lastcollectedpoints; lastcollectedpoints = 0; return v; }      
        public static void resetPoints() { points = 0; multiplier = 1; }
        

        
        //Extra points multiplier
        private static int multiplier;

        /// <summary>
        /// Replaced with a new Stack in every ball's init. push_Hitted_items quietly does nothing
        /// while it is null.
        /// </summary>
        private static Stack hitted_items;

        public static Stack getHitted_items()
        {
            return hitted_items;
        }
        public static void push_Hitted_items(int item)
        {
            if(hitted_items!=null)
            hitted_items.push(item);
        }

        
        public static int getMultiplier() { return multiplier; }
        /// <summary>
        /// Read-and-clear, like getLastCollectedPoints. setMultiplier loads it with the new
        /// multiplier so the next reader sees the change once.
        /// </summary>
        public int getMultiplierStatus(){int v = multiplierstatus;multiplierstatus = 0; return v;}
        public static void setMultiplier(int aMultiplier) { multiplier = aMultiplier; multiplierstatus = multiplier; }

        private Particles sparks;
        private static Sprite explosion;
        private static Sprite explode;

        private static Image normalball;
        private static Image powerball;
        private static Image fireball;

        private static Image isparks;

        /// <summary>
        /// Divides gravity and friction in update and the step in Move. Move puts it back to 1, so
        /// a setSlowDown value lasts only until the next Move.
        /// </summary>
        private int slowDownFactor=1;
       
        
        public static int ENTITY_START_TILE = 1;
        public static int ENTITY_STOP_TILE = 90;



        public ballclass(Image image)
            : base(image)
        {
            init();
            
        }
        /// <summary>
        /// icols and irows are stored before setType, because setType divides the image size by
        /// them to get the frame size.
        /// </summary>
        public ballclass(int type,int cols, int rows)
            : base(normalball, cols, rows)
        {
            icols = cols;
            irows = rows;
            TYPE = type;
            setType(type);
            
            init();

        }

        /// <summary>
        /// Must be called before any ball is constructed. The explosion sprite uses fixed 106x74
        /// frames.
        /// </summary>
        public static void setImages(Image normal,Image power,Image fire,Image iexplosion,Image iexplode,Image sparks)
        {
            powerball = power;
            normalball = normal;
            fireball = fire;
            isparks = sparks;
         explosion= new Sprite(iexplosion, 106, 74);
         explode = new Sprite(iexplode);

        }
        /// <summary>
        /// When built through a base constructor, the entity's own init has already run and this
        /// one runs afterwards. It resets state that is shared by every ball: multiplier, hit stack
        /// and position arrays.
        /// </summary>
        public void init()
        {
            if (TYPE != FIRE)
            base.setTrail(true, 300, TRAIL_TRAIL);
            // The spark image is cut into six frames across its width.
            sparks = new Particles(isparks, isparks.getWidth() / 6, isparks.getHeight(), Particles.PARTICLE_TYPE_SPARKSRAINING);
            int[] seq = {0,1,0,1,2,1,2,1,2,3,2,3,2,3,4,3,4,3,4,4};
            explosion.setFrameSequence(seq);
            
            vibYdelta = 0;
            base.setXspeed(0);
            base.setYspeed(0);

            positionintherow = 0;
            // These arrays are static and four long. Building any new ball replaces them.
            positionX = new int[4];
            positionY = new int[4];

            alphaball = 0;
            dead = false;

            nextframe = 100;
            framecounter = 0;

            wstartY = 0;

            if (randNum == null)
                randNum = new System.Random();
            LOOSED = false;

            multiplier = 1;
            multiplierstatus = 0;

            lastcollectedpoints = 0;

            hitted_items = new Stack();
            
             

            base.enableEnvCollisions(true);
            base.enablePhysics(true);
            
        }
        public int getStatus()
        {
            return status;
        }

        public int getType() { return TYPE; }
        /// <summary>
        /// For an unknown type, TYPE is still stored but the image stays as it was.
        /// </summary>
        public void setType(int st) {
            TYPE = st;
            switch (st)
            {

                case STANDARD: base.setImage(normalball, normalball.getWidth() / icols, normalball.getHeight() / irows); break;
                case POWERBALL: base.setImage(powerball, powerball.getWidth() / icols, powerball.getHeight() / irows); break;
                case FIRE: base.setImage(fireball, fireball.getWidth() / icols, fireball.getHeight() / irows); break;
                default: return;
            }
        }


        //Patch for negative memory leak at explist stack
        public static void resetExplosion()
        {
            explist = new Stack();
            explist.removeAllElements();
        }

        /// <summary>
        /// New explosions start at frame 0 with a zoom of 100, meaning a scale of 0.1.
        /// </summary>
        public static void addExplosion(int c, int r)
        {
            int[] entry = new int[4];
            entry[0] = c;
            entry[1] = r;
            entry[2] = 0;
            entry[3] = 100;
            explist.Add(entry);
        }


        public void setLayerSize(int xs, int ys) { Columns = xs; Rows = ys; }

        /// <summary>
        /// The counter wraps to 0 once it reaches Length - 1, so entries 0 to 10 are cycled. Each
        /// call also halves the x speed for the next update.
        /// </summary>
        public void Vibrate()
        {
            vibYdelta = vibratelist[vibratecounter] * 2;
            vibratecounter++;
            if (vibratecounter >= vibratelist.Length - 1)vibratecounter = 0;
            Halfspeed();
        }
        public void Halfspeed()
        {
            halfspeed = true;
        }
        public bool isHitted()
        {
            return false;
        }
        public void setSlowDown(int factor)
        {
            slowDownFactor = factor;
        }


        /// <summary>
        /// Returns null while the ball is glued, inactive, lost or skipping a slow-motion tick.
        /// Otherwise it returns the collision stack from getEnvCollision, plus the entity hit when
        /// one was found.
        /// </summary>
        public Stack update(int layX, int layY)
        {
            
            Stack hit = null;

            // A glued ball frees itself after more than 900 updates, but only if its y speed is
            // negative. It then leaves with y speed -5.
            if (!active || glued)
            {
                if (glued)  {
                     
                     gluedcounter++;
                    if (gluedcounter >900 && yspeed < 0)
                    {
                        glued = false;
                        gluedcounter = 0;

                        yspeed = -5;
                    }
                }
                return hit;
            }
            if (!glued) gluedcounter = 0;

            if (LOOSED) return null;

            // Only one update in three runs. After slowint reaches 0 it is reset to 2, and the
            // next two calls return early. The effect ends once 5000 ms have passed since
            // slowTime.
            if (slowMotion)
            {
                if (slowint > 0)
                { slowint--; return null; }
                else slowint = 2;
                if (java.lang.system.currentTimeMillis()
                    - slowTime > 5000)
                    slowMotion = false;
            }

            int tile = getTileFromPosition(base.getRefPixelX(), base.getRefPixelY());

            // With RADENTFRICTION 10 and a factor of 1, each axis keeps 990/1000 of its speed per
            // update, so 500 becomes 495. At the default of 0 the speed is unchanged.
            yspeed += GRAVITY/slowDownFactor;
            xspeed = xspeed * (1000 - RADENTFRICTION/slowDownFactor) / 1000;
            yspeed = yspeed * (1000 - RADENTFRICTION/slowDownFactor) / 1000;

            // vibYdelta is added for this single move and cleared after the collision checks.
            base.setYspeed(yspeed + vibYdelta);
            if (halfspeed)
                base.setXspeed(base.getXspeed() / 2);


            base.Move(base.getXspeed(), base.getYspeed());
            hit = getEnvCollision();
            int[] entity = getEntityCollision();
            if (entity[0] != 0)
                hit.push(entity);

            // After more than 22 wall hits, the ball gets a random push of up to 5% of its speed.
            // For speed (300,400) the magnitude is 500; with random 0.5 the x speed becomes 312
            // and the y speed becomes 387.
            if (rebounces > 22)
            {
                double absolute = Math.Sqrt(base.getXspeed() * base.getXspeed() +
                    base.getYspeed() * base.getYspeed());
                double random = randNum.NextDouble();
                base.setXspeed((int)(base.getXspeed() + absolute * 0.05 * random));
                base.setYspeed((int)(base.getYspeed() - absolute * 0.05 * random));

                rebounces = 0;
            }


            vibYdelta = 0;
            halfspeed = false;

            int speed = (int)Math.Sqrt(base.getXspeed() * base.getXspeed() +
                   base.getYspeed() * base.getYspeed());



            // Faster balls animate faster. A speed of 300 gives nextframe 3, so the frame advances
            // every fourth update. A speed of 100 or less gives 1000, which in practice freezes
            // the animation.
            if (speed <= 100)
                nextframe = 1000;
            else nextframe = 900 / speed;

                if (framecounter >= nextframe)
                {
                    framecounter = 0;
                    base.nextFrame();
                }
                else framecounter++;


            handleBlink();

            
            positionX[positionintherow] = (int)base.getX();
            positionY[positionintherow] = (int)base.getY();

            

            return hit;

        }

        /// <summary>
        /// Explosions and sparks are drawn only while a layer is attached. The sprite itself is
        /// drawn last, so it appears on top.
        /// </summary>
        public override void paint(Graphics g)
        {
            Stack remaining = new Stack();
            if (layer != null)
            {
                // The explosions are shared by all balls: the first ball painted in a frame advances and draws them.
                bool firstPaint = explosionsPaintedAt != time;
                explosionsPaintedAt = time;
                foreach(int[] exp in firstPaint ? explist : new Stack())
            {
                explosion.setFrame(exp[2]);
                // Centres the frame on the cell. With 32-pixel cells and the 106-pixel explosion,
                // column 2 gives 64 - 37 = 27 plus the layer x.
                explosion.setPosition(
                    exp[0] * layer.getCellWidth() - 
                    ((explosion.getWidth() -layer.getCellWidth()) / 2) + layer.getX()
                    ,
                    exp[1] *  layer.getCellHeight()-
                    ((explosion.getHeight() - layer.getCellHeight()) / 2) + layer.getY()
                    );
                

               
                exp[2]++;
                explosion.paint(g);
                // Zoom grows by 60 to 119 thousandths per frame. Alpha is picked at random between
                // 64 and 191, so the flash flickers.
                float scaled=exp[3]/1000.0f;
                System.Random random = new System.Random();
                explode.setPosition(
                 exp[0] * layer.getCellWidth() -
                    (((int)(explode.getWidth()*scaled) - layer.getCellWidth()) / 2) + layer.getX()
                    ,
                    exp[1] * layer.getCellHeight()-
                    (((int)(explode.getHeight()*scaled) - layer.getCellHeight()) / 2) + layer.getY()
                    
                    );
                explode.setZoom(scaled);
                explode.setAlpha((byte) (64 + random.Next(128)) );
                
                exp[3] += 60 + random.Next(60);
                g.setBlendMode(Graphics.BLEND_ADDITIVE);
                explode.paint(g);
                g.setBlendMode(Graphics.BLEND_ALPHABLEND);
                if (exp[2] < explosion.getFrameSequenceLength())
                    remaining.Add(exp);
            }
            // Only explosions with frames left are kept; the list is rebuilt every frame.
            if (firstPaint) explist = remaining;

               


            sparks.paint(g);

            // When a spark particle dies, sound 8 ("crackling") plays once and the flag is
            // cleared.
            if (sparks.particleDied)
            {
                sparks.particleDied = false;
                gs.playSoundFX(8);
            }

            }
            // Keeps the shared counter between 1 and 5. This interacts with the nextframe test in
            // update.
            if (framecounter > 4) framecounter = 0;
            framecounter++;


            


            base.paint(g);
        }

        

        #region Entities collision

        
        /// <summary>
        /// Checks the entity map cell under the ball's centre. It records a hit only when the
        /// centre is less than 100 pixels from that cell's centre. With no hit, the result is
        /// {0,0,0,100}.
        /// </summary>
        private int[] getEntityCollision()
        {

            int[] hit = new int[4];
            int entity = 0;
            int mindistance = 100;
            int cellcol = 0, cellrow = 0;

            entity = getEntityFromPosition((int)base.getX() + base.getWidth()/2,
                (int)base.getY() +base.getHeight()/2);

            if (entity > 0)
            {
                cellcol = ((int)base.getX() + base.getWidth() / 2 - (int)layer.getX()) / layer.getCellWidth();
                cellrow = ((int)base.getY() + base.getHeight() / 2 - (int)layer.getY()) / layer.getCellHeight();

                int dis = Sasquatch.helpers.Utils.pointsDistance((int)base.getX() + base.getWidth() / 2,
                    (int)base.getY() + base.getHeight() / 2,
                    cellcol * layer.getCellWidth() + layer.getCellWidth() / 2 + (int)layer.getX(),
                    cellrow * layer.getCellHeight() + layer.getCellHeight() / 2 + (int)layer.getY());
                    if (dis < mindistance)
                    {
                        mindistance = dis;
                        hit[0] = entity;

                        hit[1] = cellcol;
                        hit[2] = cellrow;

                    }
            }
            
            hit[3] = mindistance;
            return hit;

        }
        
        #endregion

        #region Environment collision

        /// <summary>
        /// Reports at most one cell per call, taken from the base sprite's last tile collision. A
        /// collision spawns 5 sparks at the ball's centre and counts one rebounce. Utils.Phisycs
        /// runs in both cases.
        /// </summary>
        private Stack getEnvCollision()
        {
          
            bool collide = false;

            //collect cells where there are collision
            Stack collised = new Stack();

            int[] hit = new int[4];

            //generic collision
             if (base.lastTileCollisionDetected()!=null)
            {
                // The collision result is kept as {tile, col, row}.
                hit[0] = base.lastTileCollisionDetected()[0];
                hit[1] = base.lastTileCollisionDetected()[1];
                hit[2] = base.lastTileCollisionDetected()[2];
                collised.push(hit);

                collide = true;
                sparks.setPosition(base.getX() + base.getWidth() / 2, base.getY() + base.getHeight() / 2);
                sparks.initSystem(5);

            }

            if (collide)
            {
                rebounces++;
                com.RP.tools.Utils.Phisycs(layer, this);
                return collised;
            }
            else
            {
                com.RP.tools.Utils.Phisycs(layer, this);
                return collised;
            }



        }
        #endregion






        /// <summary>
        /// Speeds are in hundredths of a pixel. Whole pixels move at once, and the remainders build
        /// up in accuX and accuY until they add an extra pixel.
        /// </summary>
        public void Move(int dx, int dy)
        {
            dx =dx/slowDownFactor;
            dy = dy/slowDownFactor;

            // With dx 250 and an empty accumulator, the first call moves 2 pixels and keeps 50.
            // The next call reaches 100, moves 3 pixels, then drops the accumulator back to 0.
            // That makes 5 pixels over two calls.
            accuX += dx - (dx / 100) * 100;
            accuY += dy - (dy / 100) * 100;

            base.Move(dx / 100 + accuX / 100, dy / 100 + accuY / 100);
            slowDownFactor = 1;

            if (accuX >= 100)
                accuX -= 100;
            if (accuX <= -100)
                accuX += 100;

            if (accuY >= 100)
                accuY -= 100;
            if (accuY <= -100)
                accuY += 100;

          


        }

    }
}
