using com.RP.tools;
using javax.microedition.lcdui.game;
using javax.microedition.lcdui;

namespace com.RP.custom
{
    /// <summary>
    /// Paddle sprite whose look depends on the active modifier and on which player owns it; each
    /// image array holds one strip per look.
    /// </summary>
    class Pad : Sprite
    {
        //corrisponde esattamente alla posizione nel frame nel files png
        public const int NORMAL = 0;
        public const int LARGE = 1;//aumenta sia la dimensione sia la capacità di parare
        public const int SMALL = 2;//diminuisce sia la dimensione sia la capacità di parare
        public const int FIRE = 3;//consente di sparare proiettili
        public const int GLUE = 6;//incolla le palle ricevute

        public bool isLARGE, isSMALL, isGLUE, isDEAD;
        public bool isFiring, X2, X3;
        int PLAYER;

        public int points;
        //this shows the used modifier on this pad
        public int TYPE;

        //i frames dell'immagine
        Image[] img, res1, res2;
        int[] frm;

        public long lastBlast;
        public int bounces;

        bool p2resources;
        /// <summary>
        /// Single-frame form: every strip counts as one frame.
        /// </summary>
        public Pad(Image[] image, int type) : base(image[type])
        {
            TYPE = type;
            res1 = image;
            frm = new int[image.Length];
            for (int i = 0; i < frm.Length; i++)
                frm[i] = 1;
            lastBlast = 0;
            bounces = 0;
        }

        /// <summary>
        /// Frame width is the strip width divided by its frame count, e.g. a 300 px strip with 3
        /// frames gives 100 px frames.
        /// </summary>
        public Pad(Image[] resource, int[] frames, int type)
            : base(resource[type], resource[type].getWidth() / frames[type], resource[type].getHeight())
        {
            TYPE = type;
            res1 = resource;
            frm = frames;
            lastBlast = 0;
            bounces = 0;
        }

        public void addPad2Resources(Image[] resource)
        {
            res2 = resource;
            p2resources = true;
        }

        /// <summary>
        /// Must be called after addPad2Resources for any player but 0, otherwise img is null and
        /// setType fails.
        /// </summary>
        public void setPlayer(int p)
        {
            PLAYER = p;
            if (PLAYER == 0)//player1 è inizializzato nei file di risorsa
                img = res1;
            else
                img = res2;

            // Reapplies the current type so the image comes from the chosen player's set.
            setType(TYPE);
        }
        public int getPlayer()
        {
            return PLAYER;
        }

        int counter = 0;
        int[][] fs = new int[][] { new int[1], new int[1], new int[1], new int[1] };
        //used con count fore better paint animation on FIRE mode
        public override void paint(Graphics g)
        {
            // Advances the animation only every fourth paint call, so at 60 fps the frame changes
            // 15 times a second.
            if (counter >= 4)
            {
                nextFrame();
                counter = 0;
            }
            counter++;
            base.paint(g);
        }

        /// <summary>
        /// Modifiers combine: GLUE and FIRE exclude each other and each clears SMALL; LARGE and
        /// SMALL exclude each other.
        /// </summary>
        public void setType(int t)
        {
            TYPE = t;

            // n picks the strip; combined looks use extra indices: 4 is large fire, 5 small fire,
            // 7 large glue, 8 small glue.
            int n = t;//valore di mappatura
            if (t == GLUE)
            {
                isGLUE = true;
                if (isFiring)
                    isFiring = false;

                if (isLARGE)
                    n = 7;
                if (isSMALL)
                    isSMALL = false;
            }
            if (t == FIRE)
            {
                isFiring = true;
                if (isGLUE)
                    isGLUE = false;

                if (isLARGE)
                    n = 4;
                if (isSMALL)
                    isSMALL = false;
            }
            if (t == SMALL)
            {
                isSMALL = true;
                isLARGE = false;

                if (isGLUE)
                    n = 8;
                // Checked after glue, so if both flags are set the fire look wins.
                if (isFiring)
                    n = 5;
            }
            if (t == LARGE)
            {
                isSMALL = false;
                isLARGE = true;

                if (isGLUE)
                    n = 7;
                if (isFiring)
                    n = 4;
            }
            // img and frm must have an entry at n, up to index 8 for combined looks.
            setImage(img[n], img[n].getWidth() / frm[n], img[n].getHeight());
        }
    }
}
