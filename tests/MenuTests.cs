/*
 * Drives the game's menus through a Session that presses pad buttons, advances time and reads back
 * the text on screen. The tests check which menu entry is highlighted and which lines appear. Each
 * test starts from a fresh Session, and most of them begin with ToMenu. Later assertions depend on
 * the menu state that earlier presses left behind, so the steps inside a test must run in order.
 * Some tests write values straight into the canvas record and unlock arrays before opening a
 * screen, so that screen shows those values. The class shares the "game" collection with the mode
 * tests, so xUnit never runs them in parallel.
 */
using System.Linq;
using com.RP.gui;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sasquatch.fx;
using Sasquatch.helpers;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class MenuTests
    {
        [Fact]
        public void SplashShowsTheLogoThenABlinkingPromptThatAJoinsAndPasses()
        {
            using (Session s = new Session())
            {
                // The screen shows no text during the first three seconds, so the screen line list
                // is empty.
                s.Wait(3000);
                Assert.Empty(s.Screen);
                // shown latches once the prompt appears, and hidden latches only if the prompt is
                // gone after being shown. Both being true proves the prompt blinked, not that it
                // appeared once and stayed or never appeared.
                bool shown = false, hidden = false;
                s.Wait(2200, () =>
                {
                    shown |= s.Shows("| to start");
                    hidden |= shown && !s.Shows("| to start");
                });
                Assert.True(shown && hidden);
                s.Press(Buttons.A);
                // The pad that pressed A takes the first player slot, GameCanvas.P[0], and play
                // moves on to the first story screen.
                Assert.Equal(PlayerIndex.One, GameCanvas.P[0]);
                Assert.True(s.Shows("In the beginning was the darkness."));
            }
        }

        [Fact]
        public void IntroHasFiveStoryScreensThatAStepsThroughAndBSkips()
        {
            using (Session s = new Session())
            {
                // After the splash, A opens the first story screen. Each later A moves one screen
                // on, and the fifth lands on the main menu with Fast Play highlighted.
                s.PassSplash();
                s.Press(Buttons.A);
                foreach (string line in new[] { "In the beginning", "When the Absolute Light", "We're the Neons", "My name's Lumen Prox", "Many obstacles" })
                {
                    Assert.True(s.Shows(line), line);
                    s.Press(Buttons.A);
                }
                Assert.Equal("Fast Play", s.Selected);
            }
            // A fresh session checks skipping: the second A opens the second story screen, and B
            // there jumps straight to the menu.
            using (Session s = new Session())
            {
                s.PassSplash();
                s.Press(Buttons.A);
                s.Press(Buttons.A);
                s.Press(Buttons.B);
                Assert.Equal("Fast Play", s.Selected);
            }
        }

        [Fact]
        public void MainMenuHighlightStopsAtTheEndsAndXShowsHelpThatAAndBClose()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                // Up on the first entry leaves the highlight where it is, with no wrap to the end.
                s.Press(Buttons.DPadUp);
                Assert.Equal("Fast Play", s.Selected);
                // Nine presses down overshoot the list, so the highlight rests on its last entry,
                // BuyMe. Six presses up from there reach Multiplayer.
                for (int i = 0; i < 9; i++)
                    s.Press(Buttons.DPadDown);
                Assert.Equal("BuyMe", s.Selected);
                for (int i = 0; i < 6; i++)
                    s.Press(Buttons.DPadUp);
                Assert.Equal("Multiplayer", s.Selected);

                // X opens the help text of the highlighted entry. A and B both close it and leave
                // the highlight unchanged.
                s.Press(Buttons.X);
                Assert.True(s.Shows("Choose a CoOp mode and play with a friend"));
                s.Press(Buttons.A);
                Assert.Equal("Multiplayer", s.Selected);
                s.Press(Buttons.X);
                Assert.True(s.Shows("Choose a CoOp mode"));
                s.Press(Buttons.B);
                Assert.Equal("Multiplayer", s.Selected);
            }
        }

        [Fact]
        public void CreditsHallOfFameAndControls()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Credits");
                // Credits show the title and credit lines, and B returns to the menu.
                Assert.True(s.Shows("BRICKS4EVER"));
                Assert.True(s.Shows("Code and Design: Paolo Verdi"));
                s.Press(Buttons.B);

                // These values go straight into the record arrays. The first index picks the mode
                // table and the second the stage or level. For example, STAGERECORD[0][0] = 1200
                // is shown as "Stage 1: 1200".
                s.Canvas.STAGERECORD[0][0] = 1200;
                s.Canvas.STAGERECORD[2][1] = 42;
                s.Canvas.STmodepoints[6][3] = 80;
                s.Choose("Hall Of Fame");
                Assert.True(s.Shows("HALL OF FAME"));
                Assert.True(s.Shows("Stage 1: 1200"));
                // The Hall Of Fame spans several pages. Every page's lines are added to seen while
                // A turns the pages, up to 80 presses, until the page with the level count
                // appears. The headings are then looked up in that union.
                string[] seen = s.Screen.ToArray();
                for (int i = 0; i < 80 && !s.Shows("level(s) played"); i++)
                {
                    s.Press(Buttons.A);
                    seen = seen.Concat(s.Screen).ToArray();
                }
                foreach (string heading in new[] { "CLASSIC CoOp MODE", "ZEN MODE", "ZEN CoOp MODE", "4EVER MODE", "BIPOLAR MODE", "Stage 2: 42%" })
                    Assert.Contains(seen, l => l.Contains(heading));
                // The single Bipolar entry, STmodepoints[6][3] = 80, yields one level played at 80
                // percent.
                Assert.True(s.Shows("1 level(s) played: 80%"));
                s.Press(Buttons.B);

                s.Choose("Controls");
                Assert.True(s.Shows("CONTROLS"));
                s.Press(Buttons.B);
                Assert.False(s.Shows("CONTROLS"));
                // Closing Controls with B returns to the menu with Controls still highlighted.
                Assert.Equal("Controls", s.Selected);

                // A message box is built in each of the two styles, closed at once and painted.
                // The test expects paint to return true for a closed box in either style.
                foreach (int style in new[] { messagebox.MB_NOBOX, messagebox.MB_NOPOP })
                {
                    messagebox box = new messagebox("Closed", 320, 180, 640, 180, 4, 6, font.getFont("nsfont"), style);
                    box.Close();
                    Assert.True(box.paint(GameCanvas.g));
                }
            }
        }

        [Fact]
        public void BuyMeInTheTrialWithTheLocalProfileAsksForAnEnabledProfile()
        {
            using (Session s = new Session())
            {
                // The Session defaults stand for the trial with the local profile, so BuyMe shows
                // the enabled-profile notice.
                s.ToMenu();
                s.Choose("BuyMe");
                Assert.True(s.Shows("You need an enabled profile to buy..."));
            }
        }

        [Fact]
        public void MultiplayerNeedsASecondPadThenOpensTheCoOpMenu()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Multiplayer");
                // With only player one joined, Multiplayer shows a notice. A on the second pad
                // closes it and fills the second player slot.
                Assert.True(s.Shows("You need two or more controllers"));
                s.Press(PlayerIndex.Two, Buttons.A);
                Assert.False(s.Shows("You need two or more controllers"));
                Assert.Equal(PlayerIndex.Two, GameCanvas.P[1]);
                // With two players joined, Multiplayer opens the CoOp menu, whose first entry is
                // CoOp Classic. Its Back returns to the main menu.
                s.Choose("Multiplayer");
                Assert.Equal("CoOp Classic", s.Selected);
                s.Choose("Back");
                Assert.Equal("Fast Play", s.Selected);
            }
        }

        [Fact]
        public void OptionsCycleTheVisualFxThroughTheBloomAndSwitchTheSound()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Options");
                // ContentManager returns its cached instance, so this is the effect the game draws
                // with. Its BloomThreshold parameter can be read after each preset change.
                Effect extract = s.Game.Content.Load<Effect>("BloomExtract");
                s.Press(Buttons.DPadDown);
                Assert.Equal("Visual Fx: NORMAL", s.Selected);
                // Each A steps the preset index through 7, 8, 9 and back to 6, and the shader's
                // BloomThreshold follows the preset table each time. After the full cycle the
                // label reads NORMAL again.
                foreach (int preset in new[] { 7, 8, 9, 6 })
                {
                    s.Press(Buttons.A);
                    Assert.Equal(preset, s.Canvas.bloomSettingsIndex);
                    Assert.Equal(BloomSettings.PresetSettings[preset].BloomThreshold, extract.Parameters["BloomThreshold"].GetValueSingle());
                }
                Assert.Equal("Visual Fx: NORMAL", s.Selected);

                // Turning sound off relabels the entry and stops the newest intro1 cue. While
                // sound is off, moving the highlight creates no cues, so the cue count stays the
                // same.
                s.Choose("Sound ON");
                Assert.Equal("Sound OFF", s.Selected);
                Assert.True(SoundBank.AllCues.Last(c => c.Name == "intro1").IsStopped);
                int cues = SoundBank.AllCues.Count;
                s.Press(Buttons.DPadUp);
                s.Press(Buttons.DPadDown);
                Assert.Equal(cues, SoundBank.AllCues.Count);
                // Turning sound back on restarts intro1, and from then on each highlight move adds
                // exactly one menu cue.
                s.Press(Buttons.A);
                Assert.Equal("Sound ON", s.Selected);
                Assert.True(SoundBank.AllCues.Last(c => c.Name == "intro1").IsPlaying);
                int menuCues = SoundBank.AllCues.Count(c => c.Name == "menu");
                s.Press(Buttons.DPadUp);
                Assert.Equal(menuCues + 1, SoundBank.AllCues.Count(c => c.Name == "menu"));

                s.Choose("Back");
                Assert.Equal("Fast Play", s.Selected);
            }
        }

        [Fact]
        public void SinglePlayOpensTheStageCarouselsWhoseLockedStagesAskToBuy()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Single Play");
                Assert.Equal("Classic", s.Selected);
                s.Choose("Back");
                Assert.Equal("Fast Play", s.Selected);

                s.Choose("Single Play");
                s.Choose("Classic");
                Assert.True(s.Shows("STAGE 1"));
                Assert.True(s.Shows("stage record: 0"));
                s.Press(Buttons.DPadRight);
                s.Press(Buttons.DPadRight);
                s.Press(Buttons.DPadLeft);
                Assert.True(s.Shows("STAGE 2"));
                s.Press(Buttons.A);
                Assert.True(s.Shows("LOCKED, please buy the complete version"));
                s.Press(Buttons.B);
                Assert.True(s.Shows("STAGE 2"));
                s.Press(Buttons.B);
                Assert.Equal("Fast Play", s.Selected);

                s.Choose("Single Play");
                s.Choose("Bipolar");
                Assert.True(s.Shows("STAGE 1"));
                Assert.True(s.Shows("average: 0%"));
            }
        }

        [Fact]
        public void QuitInTheTrialShowsTheBuyScreenWhoseBEndsTheGame()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Quit");
                // In the trial, Quit enables the single BuyMe component, which puts no text on
                // screen. B on it exits the game.
                BuyMe buy = s.Game.Components.OfType<BuyMe>().Single();
                Assert.True(buy.Enabled);
                Assert.Empty(s.Screen);
                Assert.False(s.Game.HasExited);
                s.Press(Buttons.B);
                Assert.True(s.Game.HasExited);
            }
        }

        [Fact]
        public void SavedProgressIsLoadedOnTheNextStart()
        {
            // The storage location from the first session is passed to the second, so the settings
            // saved by the first are loaded when the second starts. One press on Visual Fx moves
            // it from NORMAL to LOW, and Sound ON turns music off.
            string storage;
            using (Session s = new Session())
            {
                storage = s.Storage;
                s.ToMenu();
                s.Choose("Options");
                s.Choose("Visual Fx: NORMAL");
                s.Choose("Sound ON");
            }
            using (Session s = new Session(storage: storage))
            {
                s.ToMenu();
                Assert.True(s.Shows("(Visual Fx: LOW)"));
                Assert.False(com.RP.custom.media.gamesounds.MUSICSTATE);
            }
        }

        [Fact]
        public void TheFullVersionOffersMoreGamesUnlocksStagesAndQuits()
        {
            using (Session s = new Session(trial: false))
            {
                s.ToMenu();
                // In the full version an entry sits above Fast Play, so Up reaches Get More Games.
                // Its screen closes with B.
                s.Press(Buttons.DPadUp);
                s.Choose("Get More Games");
                Assert.True(s.Shows("~ close"));
                s.Press(Buttons.B);
                Assert.False(s.Shows("~ close"));

                // With STunlocked[0] at 2, stage 3 opens but stage 4 stays locked, and the full
                // version names the previous-stage rule instead of asking to buy. Stage 3 starts
                // at level 11, which follows two stages of five levels each.
                s.Canvas.STunlocked[0] = 2;
                s.Choose("Single Play");
                s.Choose("Classic");
                for (int i = 0; i < 3; i++)
                    s.Press(Buttons.DPadRight);
                s.Press(Buttons.A);
                Assert.True(s.Shows("LOCKED, unlock this by completing previous stage."));
                s.Press(Buttons.B);
                s.Press(Buttons.DPadLeft);
                s.Press(Buttons.A);
                Assert.Equal(11, s.Canvas.thelevel);

                // Bipolar's stages unlock with its own progress.
                s.Canvas.STunlocked[6] = 1;
                // B then Quit leave the running level for the main menu. With STunlocked[6] at 1,
                // Bipolar's stage 2 then starts at level 6.
                s.Press(Buttons.B);
                s.Choose("Quit");
                s.Choose("Single Play");
                s.Choose("Bipolar");
                s.Press(Buttons.DPadRight);
                s.Press(Buttons.A);
                Assert.Equal(6, s.Canvas.thelevel);
            }
            // A fresh full-version session exits directly on Quit, with no buy screen.
            using (Session s = new Session(trial: false))
            {
                s.ToMenu();
                s.Choose("Quit");
                Assert.True(s.Game.HasExited);
            }
        }
    }
}
