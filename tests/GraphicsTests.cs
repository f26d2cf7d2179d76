/*
 * Checks the Graphics, GameCanvas and LayerManager drawing layer one frame at a time. Frame adds a
 * canvas whose Update runs a given paint callback on the shared GameCanvas.g and ticks the host
 * once. The test then reads what SpriteBatch recorded, the device's render state or a private
 * field. The last test goes through a Session instead, to see which pad buttons set which key
 * bits.
 */
using System;
using System.Linq;
using System.Reflection;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class GraphicsTests
    {
        /// <summary>
        /// A canvas that paints what it is given in each Update, as the game's canvas does.
        /// </summary>
        sealed class Canvas : GameCanvas
        {
            public Action<Graphics> Paint;

            public Canvas(Game game) : base(game)
            {
            }

            public override void Update(GameTime time)
            {
                // Paint must be set before the first Update, or this call throws.
                Paint(g);
                base.Update(time);
            }
        }

        /// <summary>
        /// A layer that notes the clip it is painted with, on the screen.
        /// </summary>
        sealed class Probe : Layer
        {
            public Rectangle Clip;

            public override void paint(Graphics g)
            {
                // The clip is kept in screen coordinates, as the clip rectangle moved by the
                // current translation.
                Clip = new Rectangle(g.getClipX() + g.getTranslateX(), g.getClipY() + g.getTranslateY(), g.getClipWidth(), g.getClipHeight());
            }
        }

        static void Frame(Host h, Action<Graphics> paint)
        {
            // GameCanvas.g is static and lives on between tests, so it is cleared before the new
            // host's canvas is added and ticked.
            GameCanvas.g = null;
            h.Components.Add(new Canvas(h) { Paint = paint });
            h.Tick();
        }

        [Fact]
        public void AColourSetBeforeAnyAlphaKeepsItsAlpha()
        {
            using (Host h = new Host())
            {
                // 0x40FF0000 is alpha 0x40 = 64 over red 0xFF = 255 with green and blue at 0, and
                // the private colour field must keep that alpha.
                Frame(h, g => g.setColor(0x40FF0000));
                object color = typeof(Graphics).GetField("theColor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameCanvas.g);
                Assert.Equal(new Color(255, 0, 0, 64), color);
            }
        }

        [Fact]
        public void MultiplyBlendTurnedOffRestoresTheSourceBlend()
        {
            using (Host h = new Host())
            {
                // Turning multiply blending on and then off again must leave the source blend at
                // Blend.One.
                Frame(h, g => { g.setMultiplyBlend(true); g.setMultiplyBlend(false); });
                Assert.Equal(Blend.One, h.GraphicsDevice.RenderState.SourceBlend);
            }
        }

        [Fact]
        public void ZoomedTextWithAnEffectIsCentredOnce()
        {
            using (Host h = new Host())
            {
                SpriteFont f = h.Content.Load<SpriteFont>("awards/pericles");
                // At scale 0.5 the text is half size and moved by half the space saved, (size −
                // size / 2) / 2 = size / 4 from (100, 100), and it must be drawn only once.
                Frame(h, g => { g.setClip(0, 0, 1280, 720); g.drawString("HELLO", f, 100, 100, new Vector2(0.5f), Graphics.getSpriteFX()); });
                Assert.Equal(new Vector2(100, 100) + f.MeasureString("HELLO") / 4, SpriteBatch.FrameStrings.Single().Position);
            }
        }

        [Fact]
        public void FillsAndOutlinesAllDrawOneTexture()
        {
            using (Host h = new Host())
            {
                // The three calls make six draws in all, and every one uses the same texture.
                Frame(h, g => { g.fillRect(0, 0, 10, 10); g.drawRect(0, 0, 10, 10); g.fillRect(20, 20, 10, 10); });
                Assert.Equal(6, SpriteBatch.FrameTextures.Count);
                Assert.Single(SpriteBatch.FrameTextures.Distinct());
            }
        }

        [Fact]
        public void AreaZoomDrawsItsFrameBetweenTheBufferAndTheZoomedArea()
        {
            using (Host h = new Host())
            {
                // The calls are queued in drawActions, advancing lastDrawAction, rather than run
                // at once in Update.
                Frame(h, g => g.drawActions[g.lastDrawAction++] = () =>
                {
                    g.paintOnBuffer();
                    g.setAreaZoom(0, 0, 64, 36, 100, 100, 128, 72, 0);
                    g.releaseBuffer(1f, false);
                });
                // Widths in draw order: the 1280 px buffer, a 1 px wide texture for the frame,
                // then the zoomed area at 1280.
                Assert.Equal(new[] { 1280, 1, 1280 }, SpriteBatch.FrameTextures.Select(t => t.Width));
            }
        }

        [Fact]
        public void LayerManagerClipsToTheViewWindowWhereItIsPainted()
        {
            using (Host h = new Host())
            {
                Probe p = new Probe();
                LayerManager layers = new LayerManager();
                layers.append(p);
                // The view window starts at (100, 50) and is 200 by 100; painting at (10, 20) puts
                // a clip of that size at (10, 20) on screen.
                layers.setViewWindow(100, 50, 200, 100);
                Frame(h, g => layers.paint(g, 10, 20));
                Assert.Equal(new Rectangle(10, 20, 200, 100), p.Clip);
            }
        }

        [Fact]
        public void BXAndYAreSeparateKeysAndBAndStartAreReleased()
        {
            using (Session s = new Session())
            {
                s.Press(Buttons.A);
                // B and Start share the B mask, so i % 3 maps Start (i = 3) back onto index 0.
                int[] masks = { GameCanvas.B_PRESSED, GameCanvas.X_PRESSED, GameCanvas.Y_PRESSED };
                Buttons[] buttons = { Buttons.B, Buttons.X, Buttons.Y, Buttons.Start };
                for (int i = 0; i < buttons.Length; i++)
                {
                    GamePad.SetState(PlayerIndex.One, Session.Pad(buttons[i]));
                    s.Frames(1);
                    int held = s.Canvas.getKeyStates(0);
                    // Each press sets only its own bit, and the release frame must clear that bit
                    // again, for Start as well.
                    Assert.Equal(new[] { i % 3 == 0, i == 1, i == 2 }, masks.Select(m => (held & m) != 0));
                    GamePad.SetState(PlayerIndex.One, Session.Pad());
                    s.Frames(1);
                    Assert.Equal(0, s.Canvas.getKeyStates(0) & masks[i % 3]);
                }
            }
        }
    }
}
