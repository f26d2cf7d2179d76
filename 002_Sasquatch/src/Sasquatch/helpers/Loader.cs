/*
 * Draws the word LOADING at (500, 300) each frame with a font loaded in LoadContent. The
 * constructor starts a thread that only waits, checking isrunning once a second. Dispose clears
 * the flag and joins that thread, so disposing can block for about a second.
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
    public class Loader : DrawableGameComponent
    {
        Thread thread = null;
        AutoResetEvent todo;
        SpriteBatch spriteBatch;
	    SpriteFont font;
        static int counter=0;
        bool isrunning;

        public Loader(Game ga)
            : base(ga)
        {
            isrunning = true;
            thread = new Thread(Worker);
            thread.Start();
        }

        private void Worker()
        {
            // Pins the worker to processor 3.
            Thread.CurrentThread.SetProcessorAffinity(3);
            while (isrunning)
            {
                // A thread's join on itself cannot finish, so this just waits one second before
                // the flag is read again.
                Thread.CurrentThread.Join(1000);
            }
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);
            this.font = Game.Content.Load<SpriteFont>("awards/pericles");
        }

        public override void Update(GameTime time)
        {
            

        }

        /// <summary>
        /// Needs spriteBatch and font, so LoadContent must have run first.
        /// </summary>
        public override void Draw(GameTime time)
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(font, "LOADING", new Vector2(500, 300), Color.White);
            spriteBatch.End();
        }

        protected override void Dispose(bool disposing)
        {
            // The loop sees the cleared flag at its next check; Join then waits for it to end.
            isrunning = false;
            thread.Join();
            thread = null;
            if (spriteBatch != null) spriteBatch.Dispose();
            base.Dispose(disposing);
        }
    }
}
