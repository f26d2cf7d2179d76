using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sasquatch.helpers;
using Sasquatch.helpers.input;
using System.Xml.Serialization;

namespace Sasquatch.fx
{
    /// <summary>
    /// Full-screen bloom pass; the effect and sprite batch are static and must be set before any
    /// instance is made.
    /// </summary>
    public class Bloom
    {

        static public void setFX(Effect f)
        {
            bloomfx = f;
        }

        static public void setSpriteBatch(SpriteBatch sb)
        {
            spriteBatch = sb;

        }

        static public void setGradient(Texture2D t)
        {
            gradient = t;
        }

        private static Effect bloomfx;
        private static SpriteBatch spriteBatch;
        private static Texture2D gradient;
        private int width;
        private int height;

        private Vector2 Pan;
        private float Zoom;

        Texture2D frameTexture;

        public Bloom(int w, int h, Vector2 pan, float zoom)
        {
            width = w;
            height = h;

            Pan = pan;
            Zoom = zoom;

            // Needs a render target bound, since the cast fails on the back buffer.
            RenderTarget2D target = (RenderTarget2D)spriteBatch.GraphicsDevice.GetRenderTarget(0);
            frameTexture = target.GetTexture();
            
        }

        public void paint()
        {
            
            bloomfx.CurrentTechnique = bloomfx.Techniques["Bloom"];

            // Ends the caller's batch so the shader pass can use its own blend state.
            spriteBatch.End();

            // No blending, so the shaded frame replaces what lies beneath. Immediate, so the batch
            // sets its state here and the frame is drawn at Draw, under the pass.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            

            
            bloomfx.Begin();

            bloomfx.CurrentTechnique.Passes[0].Begin();


            spriteBatch.Draw(frameTexture, Vector2.Zero, Color.White);

            //  Once we are done with the pass, we tell the shader
            //  to display the contents of the pass.
            bloomfx.CurrentTechnique.Passes[0].End();

            bloomfx.End();

            spriteBatch.End();

            // Restarts an alpha-blended batch, leaving the caller's batch open as on entry.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

        }
    }
}
