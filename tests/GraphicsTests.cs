using System.Linq;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class GraphicsTests
    {
        [Fact]
        public void BXAndYAreSeparateKeysAndBAndStartAreReleased()
        {
            using (Session s = new Session())
            {
                s.Press(Buttons.A);
                int[] masks = { GameCanvas.B_PRESSED, GameCanvas.X_PRESSED, GameCanvas.Y_PRESSED };
                Buttons[] buttons = { Buttons.B, Buttons.X, Buttons.Y, Buttons.Start };
                for (int i = 0; i < buttons.Length; i++)
                {
                    GamePad.SetState(PlayerIndex.One, Session.Pad(buttons[i]));
                    s.Frames(1);
                    int held = s.Canvas.getKeyStates(0);
                    Assert.Equal(new[] { i % 3 == 0, i == 1, i == 2 }, masks.Select(m => (held & m) != 0));
                    GamePad.SetState(PlayerIndex.One, Session.Pad());
                    s.Frames(1);
                    Assert.Equal(0, s.Canvas.getKeyStates(0) & masks[i % 3]);
                }
            }
        }
    }
}
