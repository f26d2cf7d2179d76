using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BRICKS4EVER;
using com.RP.custom.media;
using com.RP.gui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sasquatch.helpers;
using Sasquatch.helpers.input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game keeps its state in statics, so its tests run one at a time.
    /// </summary>
    [CollectionDefinition("game", DisableParallelization = true)]
    public class GameCollection
    {
    }

    /// <summary>
    /// One run of the game, set up as Program.Main sets it up and driven frame by frame, with
    /// the pads set through the stand-in and the screen read back from it.
    /// </summary>
    sealed class Session : IDisposable
    {
        public readonly MidletEncapsulator Game;
        public readonly string Storage;

        public Session(bool trial = true, string storage = null)
        {
            Storage = storage ?? Directory.CreateTempSubdirectory("b4e").FullName;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Storage);
            Guide.SimulateTrialMode = trial;
            // What an earlier run left in the statics.
            GameCanvas.g = null;
            SetStatic(typeof(mainmenu), "message", null);
            ((string[])GetStatic(typeof(mainmenu), "mainMenu"))[8] = "BuyMe";
            SetStatic(typeof(SaveGameStorage), "device", null);
            gamesounds.managesounds(true, true);
            Players.P = new PLAYER[] { new PLAYER(1), new PLAYER(2), new PLAYER(3), new PLAYER(4) };
            GamePad.SetState(PlayerIndex.One, Pad());
            for (PlayerIndex p = PlayerIndex.Two; p <= PlayerIndex.Four; p++)
                GamePad.SetState(p, new GamePadState());

            GameConstants.IsFullScreen = false;
            GameConstants.BackBufferW = 1280;
            GameConstants.BackBufferH = 720;
            GameConstants.ScreenScaleX = 1f;
            GameConstants.ScreenScaleY = 1f;
            GameConstants.ScreenW = 1280;
            GameConstants.ScreenH = 720;
            GameConstants.FPS = 60;
            Game = new MidletEncapsulator();
            Game.Tick();
        }

        public static object GetStatic(Type t, string name)
        {
            return t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        public static void SetStatic(Type t, string name, object value)
        {
            t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
        }

        public gamecanvas Canvas
        {
            get { return Game.Components.OfType<gamecanvas>().First(); }
        }

        public IReadOnlyList<string> Screen
        {
            get { return SpriteBatch.ScreenLines; }
        }

        public bool Shows(string text)
        {
            return Screen.Any(l => l.Contains(text));
        }

        /// <summary>
        /// The highlighted menu item.
        /// </summary>
        public string Selected
        {
            get { return Screen.Single(l => l.StartsWith("[f_menu_selected]")).Substring(18); }
        }

        public static GamePadState Pad(params Buttons[] buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.Tick();
        }

        public void Press(params Buttons[] buttons)
        {
            Press(PlayerIndex.One, buttons);
        }

        /// <summary>
        /// Presses for one frame, releases, and lets the screen settle (boxes open in a few
        /// frames).
        /// </summary>
        public void Press(PlayerIndex pad, params Buttons[] buttons)
        {
            GamePad.SetState(pad, Pad(buttons));
            Game.Tick();
            GamePad.SetState(pad, Pad());
            Frames(12);
        }

        /// <summary>
        /// Runs frames on the real clock, as the splash and the blinking prompts count time.
        /// </summary>
        public void Wait(int milliseconds, Action eachFrame = null)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Game.Tick();
                if (eachFrame != null)
                    eachFrame();
                Thread.Sleep(5);
            }
        }

        public void PassSplash()
        {
            Wait(3700);
            Frames(2);
        }

        /// <summary>
        /// Splash, start prompt and story, to the main menu.
        /// </summary>
        public void ToMenu()
        {
            PassSplash();
            Press(Buttons.A);
            Press(Buttons.B);
        }

        /// <summary>
        /// Moves the highlight to the item and presses A.
        /// </summary>
        public void Choose(string item)
        {
            string[] items = Screen.Where(l => l.StartsWith("[f_menu")).Select(l => l.Substring(l.IndexOf(']') + 2)).ToList().ToArray();
            int moves = System.Array.IndexOf(items, item) - System.Array.IndexOf(items, Selected);
            for (int i = 0; i < System.Math.Abs(moves); i++)
                Press(moves > 0 ? Buttons.DPadDown : Buttons.DPadUp);
            Assert.Equal(item, Selected);
            Press(Buttons.A);
        }

        public static int Played(string cue)
        {
            return SoundBank.AllCues.Count(c => c.Name == cue);
        }

        /// <summary>
        /// Empties the table and its hidden bonuses but for the bricks given as (column, row,
        /// cell) and one far brick that keeps the level going.
        /// </summary>
        public void Table(params int[] cells)
        {
            XTiledLayer bricks = Canvas.bricks;
            for (int c = 0; c < bricks.getColumns(); c++)
                for (int r = 0; r < bricks.getRows(); r++)
                {
                    bricks.setCell(c, r, 0);
                    gamecanvas.entityMap[c, r] = 0;
                }
            bricks.setCell(15, 0, 51);
            for (int i = 0; i < cells.Length; i += 3)
                bricks.setCell(cells[i], cells[i + 1], cells[i + 2]);
        }

        /// <summary>
        /// Fast Play from the main menu: Classic from level 1.
        /// </summary>
        public void FastPlay()
        {
            ToMenu();
            Choose("Fast Play");
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
