/*
 * Plays each game mode through Session and checks lives, ball and pad counts, per-pad controls and
 * the records written when a level or a play session ends. The helpers reach into the canvas
 * directly. Breakable counts the breakable tiles of a level from the level data file. Destroy
 * clears single bricks, Lose sends a ball down low on the table, and Quit leaves play through B
 * and the Quit entry. Expected records are computed from these helpers, so the tests rely on the
 * same level file and tile table that the game reads.
 */
using System;
using System.IO;
using System.Linq;
using com.RP.custom;
using com.RP.tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    [Collection("game")]
    public class ModeTests
    {
        static int Breakable(int level)
        {
            // Reads tile map "L" plus the level number from levels.dat and counts cells whose tile
            // type is neither empty nor unbreakable. The Zen tests sum this over levels 1 to 5 to
            // get the total for stage 1.
            using (FileStream f = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Content", "levels.dat")))
                return Utils.getTileMap(f, "L" + level, 0).Cast<byte>().Count(c => Utils.tiles[c] != Utils.NULL && Utils.tiles[c] != Utils.UNBRICKABLE);
        }

        /// <summary>
        /// Takes n breakable bricks off the table.
        /// </summary>
        static void Destroy(Session s, int n)
        {
            // Walks 16 columns and every row, clearing only single-brick cells until n are gone.
            // If fewer exist it clears all it finds, so callers measure the real count with
            // bricksLeft.
            for (int c = 0; c < 16 && n > 0; c++)
                for (int r = 0; r < s.Canvas.bricks.getRows() && n > 0; r++)
                    if (Utils.tiles[s.Canvas.bricks.getCell(c, r)] == Utils.SINGLEBRICK)
                    {
                        s.Canvas.bricks.setCell(c, r, 0);
                        n--;
                    }
        }

        static void Lose(Session s, ballclass b)
        {
            // Unglues the ball, places it at y 710 with a downward speed of 5, and runs three
            // frames. The tests rely on this to make the game count the ball as lost.
            b.glued = false;
            b.setPosition(b.getX(), 710);
            b.setYspeed(5);
            s.Frames(3);
        }

        static void Quit(Session s)
        {
            // B followed by the Quit entry ends play. The record assertions after Quit depend on
            // this step having run.
            s.Press(Buttons.B);
            s.Choose("Quit");
        }

        [Fact]
        public void ZenNeverRunsOutOfLivesKeepsASlowSpeedAndRecordsTheShareDestroyed()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Single Play");
                s.Choose("Zen mode");
                Assert.Equal(2, s.Canvas.GameMode);
                Assert.True(s.Shows("STAGE 1 - LEVEL 1"));
                // Zen never runs out of lives: after four lost balls it still has 3, and the ball
                // is glued again, ready to launch.
                for (int i = 0; i < 4; i++)
                    Lose(s, s.Canvas.balls[0]);
                Assert.Equal(3, s.Canvas.lives);
                Assert.True(s.Canvas.balls[0].glued);

                // A launches the ball. After 60 frames the length of its speed vector is 3, to two
                // decimal places.
                s.Press(Buttons.A);
                s.Frames(60);
                ballclass b = s.Canvas.balls[0];
                Assert.Equal(3f, new Vector2(b.getXspeed(), b.getYspeed()).Length(), 2);

                // The record is the integer percent of all breakable bricks in stage 1's five
                // levels. For example, 20 destroyed out of 400 gives 5, stored in
                // STAGERECORD[2][0] on quitting.
                int before = s.Canvas.bricksLeft();
                Destroy(s, 20);
                int destroyed = before - s.Canvas.bricksLeft();
                Quit(s);
                Assert.Equal(destroyed * 100 / Enumerable.Range(1, 5).Sum(Breakable), s.Canvas.STAGERECORD[2][0]);
            }
        }

        [Fact]
        public void ForeverPushesRowsDownCountsClearedRowsAndEndsAtThePads()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Single Play");
                s.Choose("4ever mode");
                Assert.Equal(4, s.Canvas.GameMode);
                Assert.True(s.Shows("ROWS 0"));
                // 4ever uses an 18-row table. Setting nextRow to 1 makes the next frame shift
                // every row down one, so old row 2 is found in row 3 and row 0 is refilled with
                // single bricks.
                var bricks = s.Canvas.bricks;
                Assert.Equal(18, bricks.getRows());
                int[] row2 = Enumerable.Range(0, 16).Select(c => bricks.getCell(c, 2)).ToArray();
                s.Canvas.nextRow = 1;
                s.Frames(1);
                Assert.Equal(row2, Enumerable.Range(0, 16).Select(c => bricks.getCell(c, 3)));
                Assert.All(Enumerable.Range(0, 16), c => Assert.Equal(Utils.SINGLEBRICK, Utils.tiles[bricks.getCell(c, 0)]));

                // Emptying row 0 completely counts as one cleared row.
                for (int c = 0; c < 16; c++)
                    bricks.setCell(c, 0, 0);
                s.Frames(1);
                Assert.True(s.Shows("ROWS 1"));

                // A tile in row 16 followed by one more push ends the game. The single cleared row
                // becomes the record in STAGERECORD[4][0].
                bricks.setCell(4, 16, 51);
                s.Canvas.nextRow = 1;
                s.Frames(1);
                Assert.True(s.Shows("GAME OVER"));
                Assert.Equal(1, s.Canvas.STAGERECORD[4][0]);
            }
        }

        [Fact]
        public void BipolarPlaysTwoPadsWithTheTwoSticksAndTriggersAndRecordsItsBipolarity()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Single Play");
                s.Choose("Bipolar");
                s.Press(Buttons.A);
                Assert.Equal(6, s.Canvas.GameMode);
                Assert.Equal(2, s.Canvas.pads.Count);
                Assert.Equal(2, s.Canvas.balls.Count);

                // The left stick pushes right and the right stick pushes left for 100 frames. Both
                // pads meet at x 640: the first ends at 640 minus its width and the second at 640.
                GamePad.SetState(PlayerIndex.One, new GamePadState(new Vector2(1, 0), new Vector2(-1, 0), 0, 0));
                s.Frames(100);
                Assert.Equal(640 - s.Canvas.pads[0].getWidth(), s.Canvas.pads[0].getX());
                Assert.Equal(640, s.Canvas.pads[1].getX());

                // The left trigger, held for one frame and then released, launches only the first
                // ball. The right trigger then launches the second.
                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 1, 0));
                s.Frames(1);
                GamePad.SetState(PlayerIndex.One, Session.Pad());
                s.Frames(1);
                Assert.False(s.Canvas.balls[0].glued);
                Assert.True(s.Canvas.balls[1].glued);
                GamePad.SetState(PlayerIndex.One, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1));
                s.Frames(2);
                Assert.False(s.Canvas.balls[1].glued);

                // Losing one of the two balls costs a life.
                Lose(s, s.Canvas.balls[0]);
                Assert.Equal(2, s.Canvas.lives);
                Assert.Equal(2, s.Canvas.balls.Count(b => b.glued));

                // The bounce counts are set again after startNewGame so they hold for the level
                // that finishes. Clearing cell (15, 0) then ends it within two frames. Counts of 3
                // and 4 give the expected 75.
                s.Canvas.pads[0].bounces = 3;
                s.Canvas.pads[1].bounces = 4;
                s.Canvas.startNewGame(6, 4, false);
                s.Canvas.pads[0].bounces = 3;
                s.Canvas.pads[1].bounces = 4;
                s.Table();
                s.Canvas.bricks.setCell(15, 0, 0);
                s.Frames(2);
                // The result goes into slot 4, which the carousel shows as level 5. STunlocked[6]
                // rises to 1.
                Assert.Equal(75, s.Canvas.STmodepoints[6][4]);
                Assert.Equal(1, s.Canvas.STunlocked[6]);
                Quit(s);
                s.Choose("Single Play");
                s.Choose("Bipolar");
                Assert.True(s.Shows("average: 75%  - best: 75% (lev 5)"));
            }
        }

        [Fact]
        public void CoOpClassicGivesPlayerTwoAPadAndLosesALifeWithOneBallLeft()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Multiplayer");
                s.Press(PlayerIndex.Two, Buttons.A);
                s.Choose("Multiplayer");
                s.Choose("CoOp Classic");
                s.Press(Buttons.A);
                Assert.Equal(1, s.Canvas.GameMode);
                Pad two = s.Canvas.pads[1];
                Assert.Equal(1, two.getPlayer());
                // Only player two's stick moves the second pad, so the first pad's x stays
                // unchanged.
                float one = s.Canvas.pads[0].getX(), x = two.getX();
                GamePad.SetState(PlayerIndex.Two, new GamePadState(new Vector2(-1, 0), Vector2.Zero, 0, 0));
                s.Frames(5);
                Assert.True(two.getX() < x - 40);
                Assert.Equal(one, s.Canvas.pads[0].getX());
                GamePad.SetState(PlayerIndex.Two, Session.Pad());
                // Player two's A launches only the ball on the second pad.
                s.Press(PlayerIndex.Two, Buttons.A);
                Assert.True(s.Canvas.balls[0].glued);
                Assert.False(s.Canvas.balls[1].glued);

                // Losing one of the two balls costs a life and glues both balls again.
                Lose(s, s.Canvas.balls[1]);
                Assert.Equal(2, s.Canvas.lives);
                Assert.Equal(2, s.Canvas.balls.Count(b => b.glued));

                // Points added to the first ball before the level ends become the CoOp Classic
                // record in STAGERECORD[1][0], and STunlocked[1] rises to 1.
                s.Canvas.startNewGame(1, 4, false);
                s.Canvas.balls[0].addPoints(500);
                s.Table();
                s.Canvas.bricks.setCell(15, 0, 0);
                s.Frames(2);
                Assert.Equal(500, s.Canvas.STAGERECORD[1][0]);
                Assert.Equal(1, s.Canvas.STunlocked[1]);
            }
        }

        [Fact]
        public void CoOpZenPlaysTwoPadsWithEndlessLivesAndRecordsTheShareDestroyed()
        {
            using (Session s = new Session())
            {
                s.ToMenu();
                s.Choose("Multiplayer");
                s.Press(PlayerIndex.Two, Buttons.A);
                s.Choose("Multiplayer");
                s.Choose("CoOp Zen");
                Assert.Equal(3, s.Canvas.GameMode);
                Assert.Equal(2, s.Canvas.pads.Count);
                // Two lost balls leave CoOp Zen's lives at 3. The destroyed share is computed as
                // in single Zen but stored in STAGERECORD[3][0].
                Lose(s, s.Canvas.balls[0]);
                Lose(s, s.Canvas.balls[0]);
                Assert.Equal(3, s.Canvas.lives);
                int before = s.Canvas.bricksLeft();
                Destroy(s, 20);
                int destroyed = before - s.Canvas.bricksLeft();
                Quit(s);
                Assert.Equal(destroyed * 100 / Enumerable.Range(1, 5).Sum(Breakable), s.Canvas.STAGERECORD[3][0]);
            }
        }
    }
}
