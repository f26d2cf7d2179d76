using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using javax.microedition.lcdui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sasquatch.fx;
using Sasquatch.helpers;
using Sasquatch.helpers.awards;
using Sasquatch.helpers.effects;
using Sasquatch.helpers.Highscores2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A caller's game: a graphics device, Content/ beside the executable, and hooks into its
    /// LoadContent and Draw.
    /// </summary>
    sealed class Host : Game
    {
        public readonly GraphicsDeviceManager Graphics;
        public Action Loaded, Drawn;

        public Host()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                GamePad.SetState(p, new GamePadState());
        }

        protected override void LoadContent()
        {
            if (Loaded != null) Loaded();
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (Drawn != null) Drawn();
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Tick();
        }

        public static string[] Texts()
        {
            return SpriteBatch.FrameStrings.Select(s => s.Text).ToArray();
        }

        public static void WaitFor(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 8000)
                Thread.Sleep(50);
            Assert.True(done());
        }
    }

    [Collection("game")]
    public class LibraryTests
    {
        [Fact]
        public void LoaderDrawsLoadingAndStopsItsWorkerOnDispose()
        {
            Host h = new Host();
            Loader loader = new Loader(h);
            Thread worker = (Thread)typeof(Loader).GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
            try
            {
                h.Components.Add(loader);
                h.Tick();
                Assert.Equal(new[] { "LOADING" }, Host.Texts());
                Assert.True(worker.IsAlive);
            }
            finally
            {
                h.Dispose();
            }
            Assert.False(worker.IsAlive);
        }

        [Fact]
        public void ObjPvrKeepsTheNewestTtlObjectsAcrossPops()
        {
            objPVR p = new objPVR(3);
            for (int i = 0; i < 5; i++)
                p.add(i);
            Assert.Equal(3, p.getLenght());
            Assert.Equal(4, p.getLastId());
            Assert.Equal(4, p.pop());
            Assert.Equal(3, p.peek());
            p.add(5);
            p.add(6);
            Assert.Equal(3, p.getLenght());
            Assert.Equal(6, p.getLastId());
            Assert.Equal(new object[] { 6, 5, 3, null }, new[] { p.pop(), p.pop(), p.pop(), p.pop() });
        }

        [Fact]
        public void RecordStoreKeepsAStringSavedThroughUtilsAcrossClosing()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("b4e").FullName, "savegame");
            foreach (string save in new[] { "stage 3", "stage 4" })
            {
                com.RP.tools.Utils.OpenSG(file);
                com.RP.tools.Utils.savedata(save);
                com.RP.tools.Utils.CloseSG();
                com.RP.tools.Utils.OpenSG(file);
                Assert.Equal(save, com.RP.tools.Utils.loaddata());
            }
        }
    }
}
