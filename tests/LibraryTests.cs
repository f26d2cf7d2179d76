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
        static awards Awards(Game game)
        {
            return new awards(game, "awards/deck", new[] { "First", "Second", "Third" }, new[] { "awards/medal1", "awards/medal2", "awards/medal1" },
                new[] { new[] { "First award", "well done" }, new[] { "Second award", "again" }, new[] { "Third award", "once more" } });
        }

        static void ShowsPopup(string medal, params string[] texts)
        {
            Assert.Equal(texts, Host.Texts());
            Assert.Equal(new[] { medal, "awards/deck" }, SpriteBatch.FrameTextures.Select(t => t.Name));
        }

        [Fact]
        public void AwardsPopUpInTurnAndAreSavedAndLoadedPerGamerTag()
        {
            string root = Directory.CreateTempSubdirectory("b4e").FullName;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", root);
            new Storage(Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null)), "awardstest");
            awards.setGamerTag("Player1");
            string file = Path.Combine(root, "awardstest", "Player1-awards");
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Host h = new Host();
            try
            {
                h.Components.Add(Awards(h));
                h.Tick();
                Console.SetOut(output);
                awards.notifyAwardAchieved(0);
                awards.notifyAwardAchieved(1);
                awards.setData("level 7");
                h.Frames(32);
                ShowsPopup("awards/medal1", "First award", "well done");
                h.Frames(242);
                ShowsPopup("awards/medal2", "Second award", "again");
                h.Frames(212);
                Assert.Empty(SpriteBatch.FrameTextures);
                // An award already saved is dropped, and the one queued behind it pops up.
                awards.notifyAwardAchieved(0);
                awards.notifyAwardAchieved(2);
                h.Frames(33);
                ShowsPopup("awards/medal1", "Third award", "once more");
                h.Frames(242);
                Assert.Empty(SpriteBatch.FrameTextures);
                Assert.Equal(3, output.ToString().Split('\n').Count(l => l == "sound: awards/pop"));
                Host.WaitFor(() => File.Exists(file) && File.ReadAllText(file) == "First;Second;Third;");
            }
            finally
            {
                Console.SetOut(stdout);
                h.Dispose();
            }
            using (h = new Host())
            {
                h.Components.Add(Awards(h));
                h.Tick();
                Host.WaitFor(() => awards.getAllTheAwards().All(a => a.Achieved));
                Assert.Equal("First;Second;Third;", awards.getAwardsAchieved());
                Assert.Equal("level 7", awards.getData());
            }
        }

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
