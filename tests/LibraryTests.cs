/*
 * Exercises the helper libraries the game sits on: awards with their popups and per-gamer files,
 * cross-sell, the text stripe, the loader, the frame-rate counter, bloom and fractal effects, zoom
 * and title animations, timing, small collections, record stores and save-game storage. Host is a
 * minimal Game whose Loaded and Drawn hooks run a test's code inside LoadContent and after Draw;
 * each Tick leaves that frame's draws in SpriteBatch.FrameStrings and FrameTextures. Background
 * saves are awaited with Host.WaitFor, and XNA_STORAGE_ROOT points storage at fresh temporary
 * folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using javax.microedition.lcdui;
using javax.microedition.rms;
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
        /// <summary>
        /// Kept so a test can hand the device manager to Image.setGraphicsDeviceManager.
        /// </summary>
        public readonly GraphicsDeviceManager Graphics;
        /// <summary>
        /// Run inside LoadContent and after each Draw; either one may stay null.
        /// </summary>
        public Action Loaded, Drawn;

        public Host()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Gamepad states are static and outlive a test, so every new host starts with all four
            // pads at their default state.
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                GamePad.SetState(p, new GamePadState());
        }

        protected override void LoadContent()
        {
            if (Loaded != null) Loaded();
        }

        protected override void Draw(GameTime gameTime)
        {
            // base.Draw runs first, so Drawn comes after the components have drawn.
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
            // The strings recorded for the last frame drawn, in draw order.
            return SpriteBatch.FrameStrings.Select(s => s.Text).ToArray();
        }

        public static void WaitFor(Func<bool> done)
        {
            // Polls every 50 ms for up to 8000 ms and then asserts once more, so a condition that
            // never holds fails the test rather than hanging it.
            Stopwatch clock = Stopwatch.StartNew();
            while (!Done(done) && clock.ElapsedMilliseconds < 8000)
                Thread.Sleep(50);
            Assert.True(Done(done));
        }

        /// <summary>
        /// A file that a worker is still writing cannot be read yet: not done.
        /// </summary>
        static bool Done(Func<bool> done)
        {
            try { return done(); }
            catch (IOException) { return false; }
        }
    }

    [Collection("game")]
    public class LibraryTests
    {
        static awards Awards(Game game)
        {
            // Three awards named First, Second and Third, with medal1 used twice; each has a title
            // and a line of text, which is what its popup shows.
            return new awards(game, "awards/deck", new[] { "First", "Second", "Third" }, new[] { "awards/medal1", "awards/medal2", "awards/medal1" },
                new[] { new[] { "First award", "well done" }, new[] { "Second award", "again" }, new[] { "Third award", "once more" } });
        }

        static void ShowsPopup(string medal, params string[] texts)
        {
            // A popup draws exactly these strings and two textures, the medal and then the deck.
            Assert.Equal(texts, Host.Texts());
            Assert.Equal(new[] { medal, "awards/deck" }, SpriteBatch.FrameTextures.Select(t => t.Name));
        }

        [Fact]
        public void AwardsPopUpInTurnAndAreSavedAndLoadedPerGamerTag()
        {
            // Storage containers for this test go into a fresh temporary folder, where the
            // per-gamer files are checked.
            string root = Directory.CreateTempSubdirectory("b4e").FullName;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", root);
            // The device selector is ended at once, and its device is handed to Storage with the
            // title awardstest.
            new Storage(Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null)), "awardstest");
            awards.setGamerTag("Player1");
            // Award files are named after the gamer tag: Player1-awards, and Player1-data for
            // setData.
            string file = Path.Combine(root, "awardstest", "Player1-awards");
            TextWriter stdout = Console.Out;
            StringWriter output = new StringWriter();
            Host h = new Host();
            try
            {
                h.Components.Add(Awards(h));
                h.Tick();
                // Console output is captured only after the first tick, so every sound line
                // counted comes after the awards are reached.
                Console.SetOut(output);
                awards.notifyAwardAchieved(0);
                awards.notifyAwardAchieved(1);
                awards.setData("level 7");
                // The first popup is up 32 frames after the two awards are reached, the second 242
                // frames later, and 212 more leave nothing drawn.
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
                // Three popups give three pop sounds; the award reached a second time adds none.
                Assert.Equal(3, output.ToString().Split('\n').Count(l => l == "sound: awards/pop"));
                // The saved names are each followed by a semicolon, in award order, and a worker
                // writes them, so the file is polled.
                Host.WaitFor(() => File.Exists(file) && File.ReadAllText(file) == "First;Second;Third;");
            }
            finally
            {
                Console.SetOut(stdout);
                h.Dispose();
            }
            using (h = new Host())
            {
                // The second host starts from the saved files: its award component must load all
                // three awards and the data.
                h.Components.Add(Awards(h));
                h.Tick();
                Host.WaitFor(() => awards.getAllTheAwards().All(a => a.Achieved));
                Assert.Equal("First;Second;Third;", awards.getAwardsAchieved());
                Assert.Equal("level 7", awards.getData());
                // Data set with no gamer tag is not saved, and the worker goes on for the next one.
                awards.setGamerTag(null);
                awards.setData("signed out");
                // doSaveData is a static field read through Session.GetStatic; the test waits for
                // it to go false before setting the next data.
                Host.WaitFor(() => !(bool)Session.GetStatic(typeof(awards), "doSaveData"));
                awards.setGamerTag("Player1");
                awards.setData("level 8");
                Host.WaitFor(() => File.ReadAllText(Path.Combine(root, "awardstest", "Player1-data")) == "level 8");
                // Another gamer's own files are loaded in place of the first one's.
                File.WriteAllText(Path.Combine(root, "awardstest", "Player2-data"), "level 2");
                awards.setGamerTag("Player2");
                Host.WaitFor(() => awards.getData() == "level 2");
                // Player2 has a data file but no awards file, so no award is achieved and
                // getAwardsAchieved gives null.
                Assert.Null(awards.getAwardsAchieved());
                Assert.DoesNotContain(awards.getAllTheAwards(), a => a.Achieved);
            }
        }

        [Fact]
        public void CrossSellShowsTheWeightedPageWithExitAndBOnAnyPadExits()
        {
            using (Host h = new Host())
            {
                CrossSell cs = new CrossSell(h);
                // With weights 0 and 3, only the second page can be chosen; it is drawn first,
                // followed by the EXIT texture.
                Texture2D never = new Texture2D(null, 2, 2), page = new Texture2D(null, 2, 2);
                h.Components.Add(cs);
                // Proposals are added in LoadContent, through the Loaded hook.
                h.Loaded = () => { cs.addProposal(never, 0); cs.addProposal(page, 3); };
                h.Tick();
                Assert.Same(page, SpriteBatch.FrameTextures[0]);
                Assert.Equal("crossSell/EXIT", SpriteBatch.FrameTextures[1].Name);
                Assert.False(h.HasExited);
                // B on player three's pad exits the game; the pad is reset afterwards so later
                // tests start from a released pad.
                GamePad.SetState(PlayerIndex.Three, Session.Pad(Buttons.B));
                h.Tick();
                GamePad.SetState(PlayerIndex.Three, new GamePadState());
                Assert.True(h.HasExited);
            }
        }

        [Fact]
        public void TextStripeScrollsLeftWhileShownAndComesBackFromTheRight()
        {
            using (Host h = new Host())
            {
                h.Components.Add(new TextStripe(h, new[] { "HELLO", "WORLD" }, 600));
                TextStripe.paintAnnouncements = true;
                List<float> xs = new List<float>();
                // The first word moves 2 px a frame from 1280: 1280 − 2 × 640 = 0 and 1280 − 2 ×
                // 730 = −180, and on frame 731 it starts again at 1280. The second word stays 90
                // px to its right.
                for (int i = 0; i < 732; i++)
                {
                    h.Tick();
                    xs.Add(SpriteBatch.FrameStrings[0].Position.X);
                    Assert.Equal(xs[i] + 90, SpriteBatch.FrameStrings[1].Position.X);
                }
                Assert.Equal(new float[] { 1280, 1278, 0, -180, 1280 }, new[] { xs[0], xs[1], xs[640], xs[730], xs[731] });
                Assert.Equal(new[] { "HELLO", "WORLD" }, Host.Texts());
                // With announcements off, nothing is drawn at all.
                TextStripe.paintAnnouncements = false;
                h.Tick();
                Assert.Empty(SpriteBatch.FrameStrings);
            }
        }

        [Fact]
        public void LoaderDrawsLoadingAndStopsItsWorkerOnDispose()
        {
            Host h = new Host();
            Loader loader = new Loader(h);
            // The worker thread is a non-public field, so reflection fetches it to check that it
            // stops.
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
            // The worker must have ended by the time the host's Dispose returns.
            Assert.False(worker.IsAlive);
        }

        [Fact]
        public void FrameRateCounterShowsTheRateTheLowestOfTenSecondsAndTheHeap()
        {
            using (Host h = new Host())
            {
                h.Tick();
                h.Components.Add(new FrameRateCounter(h, h.Content.Load<SpriteFont>("awards/pericles")));
                h.Frames(60);
                // 333333 ticks is a thirtieth of a second and 166667 a sixtieth, so the counter
                // sees a second at 60, one at 30, then one at 60 again.
                h.TargetElapsedTime = TimeSpan.FromTicks(333333);
                h.Frames(30);
                h.TargetElapsedTime = TimeSpan.FromTicks(166667);
                h.Frames(60);
                // The second string reads the current rate, then the lowest rate, then gc: with a
                // positive figure, drawn at (32, 32).
                Assert.Matches(@"^fps: 60:fps: 30 gc:[1-9]\d*$", SpriteBatch.FrameStrings[1].Text);
                Assert.Equal(new Vector2(32, 32), SpriteBatch.FrameStrings[1].Position);
                // After seven more seconds at 60, the lowest rate reads 60 again.
                h.Frames(7 * 60);
                Assert.StartsWith("fps: 60:fps: 60 gc:", SpriteBatch.FrameStrings[1].Text);
            }
        }

        [Fact]
        public void BloomAndMandelbrotEachRunTheirPassThroughTheCallersEffectBatchAndTextures()
        {
            using (Host h = new Host())
            {
                Effect bloomFx = null, fractalFx = null;
                SpriteBatch sb = null;
                RenderTarget2D rt = null;
                Bloom bloom = null;
                Mandelbrot fractal = null;
                // Everything is built inside LoadContent, once the graphics device exists.
                h.Loaded = () =>
                {
                    sb = new SpriteBatch(h.GraphicsDevice);
                    rt = new RenderTarget2D(h.GraphicsDevice, 64, 36, 1, SurfaceFormat.Color);
                    // The 64 by 36 render target is set on the device before Bloom is made, and
                    // its texture is the first one drawn.
                    h.GraphicsDevice.SetRenderTarget(0, rt);
                    Bloom.setFX(bloomFx = h.Content.Load<Effect>("BloomCombine"));
                    Bloom.setSpriteBatch(sb);
                    bloom = new Bloom(64, 36, Vector2.Zero, 1);
                    Image.setGraphicsDeviceManager(h.Graphics);
                    Mandelbrot.setFX(fractalFx = h.Content.Load<Effect>("dummies"));
                    Mandelbrot.setSpriteBatch(sb);
                    Mandelbrot.setGradient(new Texture2D(h.GraphicsDevice, 16, 1));
                    fractal = new Mandelbrot(32, 18, new Vector2(-0.5f, 0), 1);
                };
                // Both effects draw through the caller's own batch, between its Begin and End.
                h.Drawn = () => { sb.Begin(); bloom.paint(); fractal.paint(); sb.End(); };
                h.Frames(2);
                Assert.Same(bloomFx.Techniques["Bloom"], bloomFx.CurrentTechnique);
                Assert.Same(fractalFx.Techniques["TLyapunov"], fractalFx.CurrentTechnique);
                Assert.Equal(1.005f, fractalFx.Parameters["Zoom"].GetValueSingle());
                // Exactly two draws: the render target's texture for the bloom, then a 32 by 18
                // texture, the size the fractal was made with.
                Assert.Equal(2, SpriteBatch.FrameTextures.Count);
                Assert.Same(rt.GetTexture(), SpriteBatch.FrameTextures[0]);
                Assert.Equal(new[] { 32, 18 }, new[] { SpriteBatch.FrameTextures[1].Width, SpriteBatch.FrameTextures[1].Height });
            }
        }

        [Fact]
        public void BloomSettingsInterpolateBlendsTwoPresetsOverTheGivenTime()
        {
            // Interpolation keeps its start in static state, so it is reset before the first call
            // starts the 300 ms blend from preset 0 to preset 2.
            BloomSettings.resetInterpolate();
            BloomSettings b = BloomSettings.interpolate(0, 2, 300);
            Assert.Equal("Desaturated", b.Name);
            Assert.InRange(b.BlurAmount, 4f, 4.5f);
            Thread.Sleep(150);
            // 150 ms in, about halfway, the threshold lies between 0.33 and 0.45.
            Assert.InRange(BloomSettings.interpolate(0, 2, 300).BloomThreshold, 0.33f, 0.45f);
            Thread.Sleep(200);
            // After 350 ms, past the 300, the values settle as listed below and the progress reads
            // 1.
            b = BloomSettings.interpolate(0, 2, 300);
            Assert.Equal(new[] { 0.5f, 8, 2, 1, 0, 1, 0 }, new[] { b.BloomThreshold, b.BlurAmount, b.BloomIntensity, b.BaseIntensity, b.BloomSaturation, b.BaseSaturation, b.RandomValue });
            Assert.Equal(1f, BloomSettings.InterpolationProgress());
        }

        [Fact]
        public void ObjPvrKeepsTheNewestTtlObjectsAcrossPops()
        {
            // Capacity 3: adding 0 to 4 keeps the newest three, 2, 3 and 4, with 4 as the last id.
            objPVR p = new objPVR(3);
            for (int i = 0; i < 5; i++)
                p.add(i);
            Assert.Equal(3, p.getLenght());
            Assert.Equal(4, p.getLastId());
            // pop takes the newest, and peek shows the next one without removing it.
            Assert.Equal(4, p.pop());
            Assert.Equal(3, p.peek());
            // After 5 and 6, the three kept are 3, 5 and 6, and popping past them gives null.
            p.add(5);
            p.add(6);
            Assert.Equal(3, p.getLenght());
            Assert.Equal(6, p.getLastId());
            Assert.Equal(new object[] { 6, 5, 3, null }, new[] { p.pop(), p.pop(), p.pop(), p.pop() });
            for (int i = 0; i < 5; i++)
                p.add(i);
            // Lowering the limit to 1 after adding 0 to 4 leaves only 4.
            p.setTTL(1);
            Assert.Equal(new object[] { 4, null }, new[] { p.pop(), p.pop() });
        }

        [Fact]
        public void HashSetKeepsEachReferenceOnceInChainedBuckets()
        {
            // Four buckets hold ten items, so items must chain inside their buckets.
            Sasquatch.helpers.Highscores2.HashSet<string> set = new Sasquatch.helpers.Highscores2.HashSet<string>(4);
            string[] items = Enumerable.Range(0, 10).Select(i => "item" + i).ToArray();
            foreach (string s in items)
                Assert.True(set.Add(s));
            Assert.False(set.Add(items[3]));
            // A copy with the same characters is a different reference, and the set matches by
            // reference, so the copy is not a member and adding it succeeds.
            string copy = new string(items[3].ToCharArray());
            Assert.False(set.Member(copy));
            Assert.True(set.Add(copy));
            Assert.True(items.All(set.Member));
            // Enumeration yields all eleven references, the copy included.
            Assert.Equal(items.Concat(new[] { copy }).OrderBy(s => s), set.OrderBy(s => s));
        }

        [Fact]
        public void TimingCountsWallTicksAtTheRateAndJumpsItIsGiven()
        {
            Timing.Init();
            // Right after Init, the clock is within a second of DateTime.Now.
            Assert.InRange(Timing.NowTicks - DateTime.Now.Ticks, -TimeSpan.TicksPerSecond, TimeSpan.TicksPerSecond);
            // A rate of 0 freezes the clock: 20 ms of sleep leave it unchanged, and the jump then
            // moves it by exactly one hour.
            Timing.AdjustRate(0);
            long frozen = Timing.NowTicks;
            Thread.Sleep(20);
            Assert.Equal(frozen, Timing.NowTicks);
            Timing.JumpTime(TimeSpan.TicksPerHour);
            Assert.Equal(frozen + TimeSpan.TicksPerHour, Timing.NowTicks);
        }

        [Fact]
        public void BubblezoomFactorsGrowCycleAndFadeOverTime()
        {
            // Made with 0.5, the bubble zoom's X starts between 1.1 and 1.5, and its Y grows by
            // about two thirds as much as X.
            bubblezoom bubble = new bubblezoom(0, 0.5f, bubblezoom.BUBBLEZOOM);
            Vector2 first = bubble.getFactor();
            Assert.InRange(first.X, 1.1f, 1.5f);
            Assert.InRange(first.Y - 1, (first.X - 1) * 0.66f, (first.X - 1) * 0.67f);
            Thread.Sleep(50);
            // 50 ms later, X has grown by between 0.001 and 0.01.
            Assert.InRange(bubble.getFactor().X - first.X, 0.001f, 0.01f);

            bubblezoom cycle = new bubblezoom(0, 0.25f, bubblezoom.CYCLEZOOM);
            // Each call moves a cycle zoom made with 0.25 one step: 1.25, 1.5, 1.75, then back to
            // 1.
            Assert.Equal(new[] { 1.25f, 1.5f, 1.75f, 1 }, Enumerable.Range(0, 4).Select(i => cycle.getFactor().X));
            Thread.Sleep(320);
            // 320 ms later, both factors read 0.75.
            Assert.Equal(new Vector2(0.75f), cycle.getFactor());

            bubblezoom fading = new bubblezoom(0, 1, bubblezoom.FADINGZOOM);
            fading.getFactor();
            Thread.Sleep(300);
            // After 300 ms the fading zoom is still above 1.1, and its fading reads between 0.8
            // and 0.9.
            Assert.True(fading.getFactor().X > 1.1f);
            Assert.InRange(fading.getFading(), 0.8f, 0.9f);
        }

        [Fact]
        public void TitlesJitterPositionAndZoomAtMostOncePerPeriod()
        {
            // With a 50 ms period, the position stays within 6 px each way and the zoom between
            // 0.75 and 1.05.
            titles t = new titles(50, 3, titles.POPCASUAL);
            Thread.Sleep(60);
            Vector2 pos = t.getPosition(), zoom = t.getZoom();
            Assert.True(Math.Abs(pos.X) <= 6 && Math.Abs(pos.Y) <= 6);
            Assert.True(zoom.X >= 0.75f && zoom.X <= 1.05f && zoom.Y >= 0.75f && zoom.Y <= 1.05f);
            // getFactor gives the same zoom, and asking for the position again within the period
            // gives the same value.
            Assert.Equal(zoom, t.getFactor());
            Assert.Equal(pos, t.getPosition());
        }

        [Fact]
        public void RecordStoreKeepsAStringSavedThroughUtilsAcrossClosing()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory("b4e").FullName, "savegame");
            foreach (string save in new[] { "stage 3", "stage 4" })
            {
                // Each round opens, saves, closes and reopens the store, so the string read back
                // has come through closing; the second round overwrites the first.
                com.RP.tools.Utils.OpenSG(file);
                com.RP.tools.Utils.savedata(save);
                com.RP.tools.Utils.CloseSG();
                com.RP.tools.Utils.OpenSG(file);
                Assert.Equal(save, com.RP.tools.Utils.loaddata());
            }
            // Each store keeps the slices it was given, in its own file.
            string a = file + "-a", b = file + "-b";
            RecordStore sa = RecordStore.openRecordStore(a, true), sb = RecordStore.openRecordStore(b, true);
            byte[] buffer = Encoding.ASCII.GetBytes("xxabcdyy");
            // Store a gets bytes 2 to 5, abcd; store b first gets xx from bytes 0 and 1, and its
            // record 0 is then replaced with yy from bytes 6 and 7.
            sa.addRecord(buffer, 2, 4);
            sb.addRecord(buffer, 0, 2);
            sb.setRecord(0, buffer, 6, 2);
            // Changing the buffer after the records are added must not reach them, so a still
            // reads abcd.
            buffer[2] = (byte)'z';
            sa.closeRecordStore();
            sb.closeRecordStore();
            Assert.Equal("abcd", Encoding.ASCII.GetString(RecordStore.openRecordStore(a, false).getRecord(0)));
            Assert.Equal("yy", Encoding.ASCII.GetString(RecordStore.openRecordStore(b, false).getRecord(0)));
        }

        [Fact]
        public void VectorSetSizeTruncatesOrPadsWithNulls()
        {
            java.util.Vector v = new java.util.Vector();
            foreach (string s in new[] { "a", "b", "c" })
                v.addElement(s);
            // setSize(2) drops c, and setSize(4) then pads with two nulls.
            v.setSize(2);
            Assert.Equal(new object[] { "a", "b" }, v.ToArray());
            v.setSize(4);
            Assert.Equal(new object[] { "a", "b", null, null }, v.ToArray());
        }

        [Fact]
        public void SaveGameStorageSkipsAPlayerWhoIsNotSignedIn()
        {
            string root = Directory.CreateTempSubdirectory("b4e").FullName;
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", root);
            // The static device is cleared so that this test opens its own device under the
            // temporary root.
            Session.SetStatic(typeof(SaveGameStorage), "device", null);
            SaveGameStorage storage = new SaveGameStorage(new Game(), "savetest");
            // Player two's save runs on a task, so a hang fails the two-second wait rather than
            // stalling the run; it must leave no savetest folder.
            Task save = Task.Run(() => storage.Save(PlayerIndex.Two, new SaveGame()));
            Assert.True(save.Wait(2000));
            Assert.False(Directory.Exists(Path.Combine(root, "savetest")));
            // Player one's save creates the container, and Load reads the index 8 back as a
            // SaveGame.
            storage.Save(PlayerIndex.One, new SaveGame { bloomSettingsIndex = 8 });
            Assert.Equal(8, ((SaveGame)storage.Load(PlayerIndex.One, typeof(SaveGame))).bloomSettingsIndex);
        }

        [Fact]
        public void RainParticlesPastTheBottomEdgeStartAgainAtTheTop()
        {
            Graphics g = new Graphics(new Game());
            Particles rain = new Particles(new Image(null, 60, 10), 10, 10, Particles.PARTICLE_TYPE_RAIN);
            rain.initSystem(0);
            // The particles are a non-public field, so reflection reads them.
            particle[] parts = (particle[])typeof(Particles).GetField("parts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rain);
            for (int i = 0; i < 300; i++)
            {
                rain.paint(g);
                // Each paint advances lastDrawAction; with no frame run to use the queue, it is
                // set back to 0 after every paint.
                g.lastDrawAction = 0;
            }
            // Notes the active particles at or below y 720, the screen's bottom edge; one more
            // paint must move each of them back up.
            bool[] atBottom = parts.Select(p => p.isActive() && p.getParameters()[1] >= 720).ToArray();
            rain.paint(g);
            Assert.DoesNotContain(Enumerable.Range(0, parts.Length), i => atBottom[i] && parts[i].getParameters()[1] >= 720);
        }
    }
}
