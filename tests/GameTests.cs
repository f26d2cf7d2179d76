/*
 * Plays whole rounds of the game through Session: moving the pad with the stick and the D-pad,
 * launching and bouncing the ball, breaking each kind of brick, losing lives, clearing levels and
 * stages, and using the pause menu. The tests sit in the shared game collection because they read
 * and reset static state such as the ball's points and the hidden bonus map. HitFromBelow aims the
 * ball at a cell and waits for it to bounce, so a brick test can chain hits and check the tile
 * left after each one.
 */
using System.IO;
using System.Linq;
using com.RP.custom;
using com.RP.tools;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class GameTests
    {
        /// <summary>
        /// Sends the ball straight up from below the cell and runs until it comes back down.
        /// </summary>
        static void HitFromBelow(Session s, int column, int row)
        {
            ballclass b = s.Canvas.balls[0];
            b.glued = false;
            // x is 24 px into the 64 px column, so the 16 px ball is centred on it; y is 4 px
            // below the cell's bottom edge, so the first move up reaches the brick.
            b.setPosition(128 + column * 64 + 24, 80 + (row + 1) * 32 + 4);
            b.setXspeed(0);
            b.setYspeed(-5);
            // The ball turns down once it hits; 30 frames bound the wait, and the assertion fails
            // if it never turns.
            for (int i = 0; i < 30 && b.getYspeed() < 0; i++)
                s.Frames(1);
            Assert.True(b.getYspeed() > 0);
        }

        [Fact]
        public void EveryLevelOfTheLevelFileHasItsBricksAndBonusLayers()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                Assert.True(s.Shows("STAGE 1 - LEVEL 1"));
                // Level indices run 0 to 49, and each level must have a brick and a bonus map as
                // wide as the brick layer.
                for (int level = 0; level < 50; level++)
                {
                    s.Canvas.startNewGame(0, level, false);
                    Assert.True(s.Canvas.bricksLeft() > 0);
                    Assert.Equal(s.Canvas.bricks.getColumns(), gamecanvasEntityColumns());
                }
            }
        }

        /// <summary>
        /// The map is indexed [column, row], as entityMap[7, 8] pairs with cell (7, 8) in the bonus
        /// tests, so dimension 0 counts the columns.
        /// </summary>
        static int gamecanvasEntityColumns()
        {
            return BRICKS4EVER.gamecanvas.entityMap.GetLength(0);
        }

        [Fact]
        public void ThePadFollowsTheStickAndTheDPadInsideTheTable()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                Pad pad = s.Canvas.pads[0];
                float x = pad.getX();
                // Full stick to the left must move the pad more than 40 px in five frames, and
                // then stop it at x 128, the table's left edge.
                GamePad.SetState(PlayerIndex.One, new GamePadState(new Vector2(-1, 0), Vector2.Zero, 0, 0));
                s.Frames(5);
                Assert.True(pad.getX() < x - 40);
                s.Frames(100);
                Assert.Equal(128, pad.getX());
                // The table is 1024 px wide from x 128, so the pad stops with its right end at
                // 1152; the ball resting on it is centred, at pad.getX() + 56 for a 128 px pad.
                GamePad.SetState(PlayerIndex.One, Session.Pad(Buttons.DPadRight));
                s.Frames(200);
                Assert.Equal(128 + 1024 - pad.getWidth(), pad.getX());
                Assert.Equal(pad.getX() + (pad.getWidth() - 16) / 2, s.Canvas.balls[0].getX());
            }
        }

        [Fact]
        public void TheBallRestsOnThePadUntilABouncesOffWallsAndTheAngledPad()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                s.Table();
                ballclass b = s.Canvas.balls[0];
                Pad pad = s.Canvas.pads[0];
                // Thirty frames without A leave the ball glued, resting its 16 px on the pad's
                // top.
                s.Frames(30);
                Assert.True(b.glued);
                Assert.Equal(pad.getY() - 16, b.getY());
                s.Press(Buttons.A);
                Assert.False(b.glued);
                Assert.True(b.getY() < pad.getY() - 100);

                // The left wall and the top send it back.
                b.setPosition(140, 300);
                // Starting 12 px from the left wall at x 128 and moving 4 px a frame, the ball
                // meets the wall within three frames; the top check then starts 10 px below the
                // top edge at y 80.
                b.setXspeed(-4);
                b.setYspeed(-3);
                s.Frames(3);
                Assert.True(b.getXspeed() > 0 && b.getYspeed() < 0);
                b.setPosition(500, 90);
                s.Frames(3);
                Assert.True(b.getYspeed() > 0);

                // The pad's right end sends it up and to the right.
                int bounces = Session.Played("pad rebounce");
                // 10 px in from the right end and 20 px above it, falling straight down, the ball
                // must leave moving more than 2 px a frame to the right.
                b.setPosition(pad.getX() + pad.getWidth() - 10, pad.getY() - 20);
                b.setXspeed(0);
                b.setYspeed(5);
                s.Frames(3);
                Assert.True(b.getYspeed() < 0 && b.getXspeed() > 2);
                Assert.Equal(bounces + 1, Session.Played("pad rebounce"));

                // Speeds in hundredths: 250 moves 2 px and carries the half.
                b.setPosition(500, 300);
                // 250 hundredths moves 2 px and keeps 50; the next 250 plus the 50 kept make 300,
                // which moves 3 px, from 502 to 505.
                b.Move(250, 0);
                Assert.Equal(502, b.getX());
                b.Move(250, 0);
                Assert.Equal(505, b.getX());

                // A sprite just inside the view's left edge is on screen.
                entity e = new entity(Image.createImage("ball"));
                e.setLayers(s.Canvas.bricks);
                e.setActive(true);
                e.type = 0;
                // update takes the view as x, y, width and height (128, 80, 1024 and 640), so x
                // 130 is 2 px inside its left edge.
                e.setPosition(130, 300);
                Assert.False(e.update(128, 80, 1024, 640));
                Assert.True(e.isVisible());
            }
        }

        [Fact]
        public void BricksBreakAsTheTilesTableSays()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                // Triples of column, row and tile: 51 breaks at once, 1 and 20 take more hits, 61
                // rings as metal, 63 explodes, and the bricks at (7, 7) and (9, 9) show how far
                // the blasts reach.
                s.Table(2, 5, 51, 5, 5, 1, 8, 5, 20, 11, 5, 61, 5, 8, 63, 6, 8, 63, 7, 7, 51, 9, 9, 51);
                XTiledLayer bricks = s.Canvas.bricks;

                HitFromBelow(s, 2, 5);
                Assert.Equal(0, bricks.getCell(2, 5));
                // One one-hit brick is worth 100 points.
                Assert.Equal(100, ballclass.getPoints());

                HitFromBelow(s, 5, 5);
                Assert.Equal(7, bricks.getCell(5, 5));
                HitFromBelow(s, 5, 5);
                Assert.Equal(0, bricks.getCell(5, 5));

                // Each hit on tile 20 adds 6 to it, giving 26, 32 and 38, and the fourth hit
                // clears it.
                foreach (int cell in new[] { 26, 32, 38, 0 })
                {
                    HitFromBelow(s, 8, 5);
                    Assert.Equal(cell, bricks.getCell(8, 5));
                }

                int metal = Session.Played("metalrebounce");
                // The metal brick keeps its tile 61 and plays the metal rebound.
                HitFromBelow(s, 11, 5);
                Assert.Equal(61, bricks.getCell(11, 5));
                Assert.True(Session.Played("metalrebounce") > metal);

                // The explosive clears 3x3 and sets off its neighbour, which clears its own 3x3.
                HitFromBelow(s, 5, 8);
                // The blast from (5, 8) clears columns 4 to 6 of rows 7 to 9, and the one from (6,
                // 8) clears columns 5 to 7. Row 7 is therefore empty from column 4 to 7, the brick
                // at (7, 7) included, while (9, 9) lies outside both blasts and keeps tile 51.
                foreach (int c in new[] { 4, 5, 6, 7 })
                    Assert.Equal(0, bricks.getCell(c, 7));
                Assert.Equal(51, bricks.getCell(9, 9));
                Assert.True(Session.Played("whoosh") >= 2);
            }
        }

        [Fact]
        public void LosingEveryBallCostsALifeAndTheLastEndsTheGameKeepingTheRecord()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                // Fast Play starts with three lives, and the loop drops the ball once for each.
                Assert.True(s.Shows("SCORE 0 LIVES 3 STAGE 1 - LEVEL 1"));
                int lost = Session.Played("ball lost");
                for (int life = 2; life >= 0; life--)
                {
                    ballclass b = s.Canvas.balls[0];
                    b.glued = false;
                    // From (200, 700), falling 5 px a frame, the ball is lost within three frames.
                    b.setPosition(200, 700);
                    b.setYspeed(5);
                    s.Frames(3);
                    if (life > 0)
                    {
                        Assert.True(s.Shows("LIVES " + life));
                        Assert.True(s.Canvas.balls[0].glued);
                        // Points are reset to 700 times the lives left, 1400 and then 700, so the
                        // game ends on a score of 700, which is what the stage record keeps.
                        ballclass.resetPoints();
                        s.Canvas.balls[0].addPoints(700 * life);
                    }
                }
                Assert.Equal(lost + 3, Session.Played("ball lost"));
                Assert.True(s.Shows("GAME OVER"));
                Assert.Equal(700, s.Canvas.STAGERECORD[0][0]);
                // After 200 frames the game is back on the menu, with Fast Play selected and the
                // intro music playing.
                s.Frames(200);
                Assert.Equal("Fast Play", s.Selected);
                Assert.True(SoundBank.AllCues.Last(c => c.Name == "intro1").IsPlaying);
            }
        }

        [Fact]
        public void ClearingLevelsAndStagesKeepsRecordsUnlocksAndSaves()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                Assert.True(SoundBank.AllCues.Last(c => c.Name == "game1").IsPlaying);
                // With cell (15, 0) cleared as well, breaking the one brick at (3, 5) finishes
                // level 1; thelevel counts from 1, so it reads 2 afterwards.
                s.Table(3, 5, 51);
                s.Canvas.bricks.setCell(15, 0, 0);
                HitFromBelow(s, 3, 5);
                s.Frames(1);
                Assert.Equal(2, s.Canvas.thelevel);
                Assert.True(s.Shows("STAGE 1 - LEVEL 2"));
                Assert.True(s.Canvas.balls[0].glued);

                // Level index 4 is level 5, the last of stage 1, so clearing it moves on to stage
                // 2, level 6, with 900 points as the new record and STunlocked[0] set to 1.
                s.Canvas.startNewGame(0, 4, false);
                ballclass.resetPoints();
                s.Canvas.balls[0].addPoints(900);
                s.Table();
                s.Canvas.bricks.setCell(15, 0, 0);
                int records = Session.Played("recordbroken");
                // The emptied table ends the level within two frames.
                s.Frames(2);
                Assert.True(s.Shows("STAGE 2 - LEVEL 6"));
                Assert.Equal(900, s.Canvas.STAGERECORD[0][0]);
                Assert.Equal(1, s.Canvas.STunlocked[0]);
                Assert.Equal(records + 1, Session.Played("recordbroken"));
                // The save is one XML file somewhere under the session's storage folder, and the
                // record appears in it as a serialized int.
                string save = Directory.GetFiles(s.Storage, "*SaveData.xml", SearchOption.AllDirectories).Single();
                Assert.Contains("<int>900</int>", File.ReadAllText(save));

                // Index 49 is the fiftieth and last level, so clearing it wins the game.
                s.Canvas.startNewGame(0, 49, false);
                s.Table();
                s.Canvas.bricks.setCell(15, 0, 0);
                s.Frames(2);
                Assert.True(s.Shows("YOU WIN"));
                Assert.True(SoundBank.AllCues.Last(c => c.Name == "youwin").IsPlaying);
            }
        }

        [Fact]
        public void ThePauseMenuResumesOpensOptionsSkipsAndQuits()
        {
            using (Session s = new Session())
            {
                s.Canvas.STunlocked[0] = 1;
                s.ToMenu();
                s.Choose("Multiplayer");
                s.Press(PlayerIndex.Two, Buttons.A);
                s.Choose("Multiplayer");
                s.Choose("Back");
                s.Choose("Fast Play");
                // B during play opens the pause menu on Resume, with Skip Level among its entries.
                s.Press(Buttons.B);
                Assert.Equal("Resume", s.Selected);
                Assert.True(s.Shows("Skip Level"));
                ballclass b = s.Canvas.balls[0];
                float y = b.getY();
                s.Choose("Resume");
                Assert.True(s.Shows("STAGE 1 - LEVEL 1"));

                // Start opens the same pause menu.
                s.Press(Buttons.Start);
                s.Choose("Options");
                Assert.True(s.Shows("Visual Fx: NORMAL"));
                s.Choose("Back");
                Assert.Equal("Resume", s.Selected);
                s.Choose("Skip Level");
                Assert.True(s.Shows("STAGE 1 - LEVEL 2"));
                Assert.Equal(0, s.Canvas.GameMode);

                // A default GamePadState reports the pad as not connected; after two frames
                // without the pad and twelve with it back, the pause menu is up on Resume.
                GamePad.SetState(PlayerIndex.One, new GamePadState());
                s.Frames(2);
                GamePad.SetState(PlayerIndex.One, Session.Pad());
                s.Frames(12);
                Assert.Equal("Resume", s.Selected);
                // Quit goes to the main menu, where Fast Play is selected.
                s.Choose("Quit");
                Assert.Equal("Fast Play", s.Selected);
            }
        }
    }
}
