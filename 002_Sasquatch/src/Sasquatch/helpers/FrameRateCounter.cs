/*
 * Draws the frames per second, the lowest per-second rate in a window of about ten seconds, and
 * the managed heap size at the top left of the screen. Draw counts frames. Update adds up elapsed
 * game time and, each time more than one second has built up, moves the count into frameRate and
 * restarts it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Sasquatch.helpers {
    public class FrameRateCounter : DrawableGameComponent {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;
        /// <summary>
        /// Starts high, so the first completed second below 1024 fps sets it.
        /// </summary>
        int lowest = 1024;
        TimeSpan sinceLowestReset = TimeSpan.Zero;

        long garbage;
        public FrameRateCounter(Game game, SpriteFont font)
            : base(game) {
            content = new ContentManager(game.Services);      
            spriteFont = font;
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
        }

        protected override void Dispose(bool disposing) {
            spriteBatch.Dispose();
            content.Dispose();
            base.Dispose(disposing);
        }

        

        public override void Update(GameTime gameTime) {
            
            // Read on every update; passing false returns the current figure without forcing a
            // collection.
            garbage=GC.GetTotalMemory(false);
            elapsedTime += gameTime.ElapsedGameTime;
            sinceLowestReset += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1)) {
                // Subtracting one second instead of resetting keeps the remainder: with 1.02 s
                // built up, 0.02 s carries into the next second.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
                if (frameRate < lowest) { lowest = frameRate; }
                if (sinceLowestReset > TimeSpan.FromSeconds(10)) {
                    sinceLowestReset -= TimeSpan.FromSeconds(10);
                    // Every ten seconds the minimum restarts from the latest rate, so an old slow
                    // second stops being shown.
                    lowest = frameRate;
                }

            }
        }

        public override void Draw(GameTime gameTime) {
            
            frameCounter++;


            string fps = string.Format("fps: {0}", frameRate);

            string lowestFps = string.Format("fps: {0}", lowest);
            spriteBatch.Begin();
            spriteBatch.DrawString(spriteFont, fps+":"+lowestFps+" gc:"+garbage.ToString(), new Vector2(33, 33), Color.Black);
            // The text is drawn black one pixel down and right first, then white, so it has a
            // shadow on any background.
            spriteBatch.DrawString(spriteFont, fps+":"+lowestFps+" gc:"+garbage.ToString(), new Vector2(32, 32), Color.White);
            spriteBatch.End();
        }
    }
}
