using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sasquatch.fx
{
    /// <summary>
    /// Post-process bloom over the drawn frame: its bright parts are extracted, blurred and added
    /// back over the scene, every frame as Settings says.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        /// <summary>
        /// Taps of the blur, the centre one and seven on each side.
        /// </summary>
        const int BLURSAMPLES = 15;

        public BloomSettings Settings = BloomSettings.PresetSettings[0];

        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        ResolveTexture2D resolveTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            bloomExtractEffect = Game.Content.Load<Effect>("BloomExtract");
            bloomCombineEffect = Game.Content.Load<Effect>("BloomCombine");
            gaussianBlurEffect = Game.Content.Load<Effect>("GaussianBlur");

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            resolveTarget = new ResolveTexture2D(GraphicsDevice, width, height, 1, pp.BackBufferFormat);
            // The bloom is built at half size, which also widens the blur.
            renderTarget1 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, pp.BackBufferFormat);
            renderTarget2 = new RenderTarget2D(GraphicsDevice, width / 2, height / 2, 1, pp.BackBufferFormat);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.ResolveBackBuffer(resolveTarget);

            // Keep only what is brighter than the threshold.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(Settings.BloomThreshold);
            drawQuad(resolveTarget, renderTarget1, bloomExtractEffect);

            // Blur it across, then down.
            setBlurParameters(1.0f / renderTarget1.Width, 0);
            drawQuad(renderTarget1.GetTexture(), renderTarget2, gaussianBlurEffect);
            setBlurParameters(0, 1.0f / renderTarget1.Height);
            drawQuad(renderTarget2.GetTexture(), renderTarget1, gaussianBlurEffect);

            // Add the bloom over the scene, which the effect reads from the second sampler.
            bloomCombineEffect.Parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            bloomCombineEffect.Parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            bloomCombineEffect.Parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            bloomCombineEffect.Parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
            GraphicsDevice.Textures[1] = resolveTarget;
            Viewport viewport = GraphicsDevice.Viewport;
            drawQuad(renderTarget1.GetTexture(), viewport.Width, viewport.Height, bloomCombineEffect);
        }

        void drawQuad(Texture2D texture, RenderTarget2D target, Effect effect)
        {
            GraphicsDevice.SetRenderTarget(0, target);
            drawQuad(texture, target.Width, target.Height, effect);
            GraphicsDevice.SetRenderTarget(0, null);
        }

        void drawQuad(Texture2D texture, int width, int height, Effect effect)
        {
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Gaussian weights (summing to 1) and offsets of the blur taps along (dx, dy). Each side
        /// tap sits between two texels, so the filtering averages both of them.
        /// </summary>
        void setBlurParameters(float dx, float dy)
        {
            float[] weights = new float[BLURSAMPLES];
            Vector2[] offsets = new Vector2[BLURSAMPLES];
            weights[0] = gaussian(0);
            float total = weights[0];
            for (int i = 0; i < BLURSAMPLES / 2; i++)
            {
                float weight = gaussian(i + 1);
                weights[i * 2 + 1] = weight;
                weights[i * 2 + 2] = weight;
                total += weight * 2;
                Vector2 delta = new Vector2(dx, dy) * (i * 2 + 1.5f);
                offsets[i * 2 + 1] = delta;
                offsets[i * 2 + 2] = -delta;
            }
            for (int i = 0; i < BLURSAMPLES; i++)
                weights[i] /= total;
            gaussianBlurEffect.Parameters["SampleWeights"].SetValue(weights);
            gaussianBlurEffect.Parameters["SampleOffsets"].SetValue(offsets);
        }

        float gaussian(float n)
        {
            float theta = Settings.BlurAmount;
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * theta) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
