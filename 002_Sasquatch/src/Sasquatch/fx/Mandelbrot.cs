/*
 * Renders one shader effect over a w by h area through a sprite batch that the rest of the game
 * shares, and nudges its zoom and pan on every draw. The effect, batch and gradient are static and
 * are set once through the three setters, while each instance keeps its own size, pan and zoom.
 * paint borrows the caller's open batch: it closes it, draws a single quad under the effect pass
 * and reopens it with alpha blending.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sasquatch.fx
{
    public class Mandelbrot
    {
        /// <summary>
        /// Shared by every instance, and paint uses all three without checking them, so setFX,
        /// setSpriteBatch and setGradient must run before the first paint.
        /// </summary>
        static Effect Mandelbrotfx;
        static SpriteBatch spriteBatch;
        static Texture gradient;
        int width;
        int height;
        Vector2 Pan;
        float Zoom;
        javax.microedition.lcdui.Image dummyTexture;
        Vector2 julia;

        public static void setFX(Effect f)
        {
            Mandelbrotfx = f;
        }

        public static void setSpriteBatch(SpriteBatch sb)
        {
            spriteBatch = sb;
        }

        public static void setGradient(Texture t)
        {
            gradient = t;
        }

        float xStart = 0.5f;
        double WarmUp = 64;
        float aspectRatio = 0.5625f;

        public Mandelbrot(int w, int h, Vector2 pan, float zoom)
        {
            width = w;
            height = h;
            Pan = pan;
            Zoom = zoom;
            // The image is only drawn as the quad the pass covers, so its w by h size sets the
            // area the effect fills, starting at the origin.
            dummyTexture = javax.microedition.lcdui.Image.createImage(w, h);
            julia = new Vector2(0.45f);
        }

        public void paint()
        {
            // Each paint sets the effect's current technique to the one named TLyapunov, replacing
            // whatever another user of the effect selected.
            Mandelbrotfx.CurrentTechnique = Mandelbrotfx.Techniques["TLyapunov"];
            // Ends the caller's batch, so paint must be called between the caller's Begin and End.
            spriteBatch.End();
            // No blending, so the shader output replaces what is underneath. Immediate, so the
            // batch sets its state here and the quad is drawn at Draw, under the pass.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            Mandelbrotfx.Begin();
            Mandelbrotfx.Parameters["Tex"].SetValue(gradient);
            Mandelbrotfx.Parameters["Iterations"].SetValue(32);
            Mandelbrotfx.Parameters["Pan"].SetValue(Pan);
            Mandelbrotfx.Parameters["Zoom"].SetValue(Zoom);
            Mandelbrotfx.Parameters["Aspect"].SetValue(aspectRatio);
            Mandelbrotfx.Parameters["xStart"].SetValue(xStart);
            Mandelbrotfx.Parameters["WarmUp"].SetValue((int)WarmUp);
            Mandelbrotfx.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(dummyTexture, Vector2.Zero, Color.Black);
            // The animation moves once per call, not per elapsed time: after 100 paints Zoom has
            // grown by 0.5 and Pan.X by 0.05.
            Zoom += 0.005f;
            Pan += new Vector2(0.0005f, 0f);
            spriteBatch.End();
            Mandelbrotfx.CurrentTechnique.Passes[0].End();
            Mandelbrotfx.End();
            // Reopens the batch so the caller's later draws and its End still pair with a Begin.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
        }
    }
}
