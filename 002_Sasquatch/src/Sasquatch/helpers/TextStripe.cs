/*
 * Scrolls a row of announcement strings leftward at the given y, two pixels per drawn frame. It
 * draws only while the static paintAnnouncements flag and Enabled are both true. Strings are laid
 * end to end with 50 pixels between them. Once the whole row has passed the left edge, it starts
 * again at x 1280.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace Sasquatch.helpers
{
    public class TextStripe : DrawableGameComponent
    {
        Thread thread = null;
        AutoResetEvent todo;
        string[] announcement;
        int positionY;
        int positionX;
        Vector2 textpos;
        bool isrunning;
        SpriteBatch spriteBatch;
        SoundEffect sound;
        SpriteFont font;
        static int counter = 0;
        static double slide=0;
        static bool soundplayed=false;
        /// <summary>
        /// Static, so it shows or hides every stripe at once; each constructor sets it back to
        /// false, so a new stripe hides all of them until it is set again.
        /// </summary>
        public static bool paintAnnouncements = false;
        int distance;

        public TextStripe(Game ga, string[] texts, int yPos)
            : base(ga)
        {         
            positionY = yPos;
            textpos = Vector2.Zero;
            textpos.Y = positionY;
            textpos.X = 1280;
            positionX = 1280;
            paintAnnouncements = false;
            announcement = texts;
            isrunning = false;
            
               
        }
        private void Worker()
        {
            Thread.CurrentThread.SetProcessorAffinity(3);
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);
            this.font = Game.Content.Load<SpriteFont>("awards/pericles");


	        
	        slide = 0;
        }

        public override void Update(GameTime time)
        {
            
        }

        public override void Draw(GameTime time)
        {

            if (paintAnnouncements == false || Enabled == false)
                return;

            this.spriteBatch.Begin();

            for (int i = 0; i < this.announcement.Length; i++)
            {
                this.spriteBatch.DrawString(this.font, this.announcement[i], new Vector2(textpos.X + distance, textpos.Y), Color.White);
                // Running offset of the next string: strings 300 and 200 wide are drawn at X and
                // X+350, and distance ends at 600.
                distance += (int)this.font.MeasureString(this.announcement[i]).X + 50;
            }
            this.spriteBatch.End();

            textpos.X-=2;

            // With that 600 total the row restarts once X drops below -600, so the last string and
            // its 50-pixel gap have left the screen.
            if(textpos.X+distance<0)
                textpos.X=positionX;

            // Cleared after the check, so the next Draw measures from zero again.
            distance=0;
            
        }

        protected override void Dispose(bool disposing)
        {
            isrunning = false;
            if(thread!=null)
                thread.Join();

            thread = null;
            if (spriteBatch != null) spriteBatch.Dispose();
            base.Dispose(disposing);
        }
    }
}
