/*
 * Drives the game through its bonus capsules. Each test starts a Fast Play session with a chosen
 * table, hides a bonus kind in gamecanvas.entityMap, and sends the ball through that cell. It then
 * checks what the caught or missed capsule does to the pad, the balls, the score multiplier and
 * the sounds played. Game builds the session, and Catch carries one bonus from its cell to the
 * pad, so most tests chain several catches on one session. Cells and pixels share one grid: the
 * table starts at (128, 80) and each cell is 64 by 32 px.
 */
using System.Linq;
using BRICKS4EVER;
using com.RP.custom;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests share static state such as gamecanvas.entityMap and the ball's points, and xUnit
    /// runs the tests of one collection one after another, never in parallel.
    /// </summary>
    [Collection("game")]
    public class BonusTests
    {
        /// <summary>
        /// A Fast Play game with only the bricks given (see Session.Table), the ball resting on
        /// the pad.
        /// </summary>
        static Session Game(params int[] cells)
        {
            Session s = new Session();
            s.FastPlay();
            // Cells come in threes, column then row then tile: Game(7, 3, 51) is read back as
            // getCell(7, 3).
            s.Table(cells);
            return s;
        }

        /// <summary>
        /// Hides the bonus in an empty cell, sends the ball through it, puts the ball back on the
        /// pad and lets the capsule fall onto the pad.
        /// </summary>
        static void Catch(Session s, int kind)
        {
            gamecanvas.entityMap[7, 8] = (byte)kind;
            ballclass b = s.Canvas.balls[0];
            b.glued = false;
            // 600 = 128 + 7 × 64 + 24 and 344 = 80 + 8 × 32 + 8, so the 16 px ball lies wholly
            // inside cell (7, 8), which spans x 576 to 640 and y 336 to 368.
            b.setPosition(128 + 7 * 64 + 24, 80 + 8 * 32 + 8);
            b.setXspeed(0);
            b.setYspeed(-1);
            // A ball in slow motion looks at the table one update in three.
            for (int i = 0; i < 3 && gamecanvas.entityMap[7, 8] != 0; i++)
                s.Frames(1);
            // Once released, the bonus is gone from the map and exactly one capsule falls from it.
            Assert.Equal(0, gamecanvas.entityMap[7, 8]);
            Assert.Single(s.Canvas.capsules);
            // Gluing the ball holds it on the pad, out of the capsule's way, while the capsule
            // falls.
            b.glued = true;
            Pad pad = s.Canvas.pads[0];
            // 576 is the left edge of column 7, so the pad lies under the capsule's column.
            pad.setPosition(128 + 7 * 64, pad.getY());
            int bonus = Session.Played("bonus");
            // The loop stops as soon as no capsule is left, with 200 frames as its bound; the
            // bonus sound must then have played exactly once for the catch.
            for (int i = 0; i < 200 && s.Canvas.capsules.Count > 0; i++)
                s.Frames(1);
            Assert.Equal(bonus + 1, Session.Played("bonus"));
        }

        [Fact]
        public void ABallReachingAHiddenBonusReleasesACapsuleThatThePadCatchesOrMisses()
        {
            using (Session s = Game())
            {
                // The ball's corner (252, 332) falls in cell (1, 7) and its centre (260, 340) in
                // cell (2, 8), so only a lookup by the centre finds the bonus.
                gamecanvas.entityMap[2, 8] = gamecanvas.BONUSLARGE;
                ballclass b = s.Canvas.balls[0];
                b.glued = false;
                // Its corner lies in the cells up and to the left of its centre.
                b.setPosition(128 + 2 * 64 - 4, 80 + 8 * 32 - 4);
                b.setYspeed(-1);
                s.Frames(1);
                b.glued = true;
                Sprite capsule = s.Canvas.capsules.Single();
                // The capsule animates through twelve frames.
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, capsule.getFrameSequence());
                float y = capsule.getY();
                // Ten frames must carry it more than 20 px down, so it falls faster than 2 px a
                // frame.
                s.Frames(10);
                Assert.True(capsule.getY() > y + 20);
                // This first capsule is missed: after 200 frames it is gone and the pad is not
                // large.
                s.Frames(200);
                Assert.Empty(s.Canvas.capsules);
                Assert.False(s.Canvas.pads[0].isLARGE);

                Catch(s, gamecanvas.BONUSLARGE);
                Assert.True(s.Canvas.pads[0].isLARGE);
            }
        }

        [Fact]
        public void PadBonusesFollowSetTypeAndEndWithTheLife()
        {
            using (Session s = Game())
            {
                Pad pad = s.Canvas.pads[0];
                // A lone pad of NORMAL type is 128 px wide, the width the pad must return to once
                // the life is lost.
                Pad single = new Pad(new[] { Image.createImage("pad1") }, Pad.NORMAL);
                single.setPlayer(0);
                Assert.Equal(128, single.getWidth());
                Catch(s, gamecanvas.BONUSLARGE);
                // Each catch replaces the pad type before it: large gives 192 px, small 80 px, and
                // glue takes small away again.
                Assert.Equal(192, pad.getWidth());
                Catch(s, gamecanvas.BONUSSMALL);
                Assert.True(pad.isSMALL && !pad.isLARGE);
                Assert.Equal(80, pad.getWidth());
                Catch(s, gamecanvas.BONUSGLUE);
                Assert.True(pad.isGLUE && !pad.isSMALL);

                ballclass b = s.Canvas.balls[0];
                b.glued = false;
                // From (200, 710), falling 5 px a frame, the ball leaves the table within three
                // frames, costing one of the three lives and the pad bonuses with it.
                b.setPosition(200, 710);
                b.setYspeed(5);
                s.Frames(3);
                Assert.Equal(2, s.Canvas.lives);
                Assert.False(pad.isGLUE);
                Assert.Equal(128, pad.getWidth());
            }
        }

        [Fact]
        public void TheFirePadShootsBricksWithA()
        {
            using (Session s = Game(7, 3, 51))
            {
                // Catch leaves the pad under column 7, so the shots rise into the brick at (7, 3).
                Catch(s, gamecanvas.BONUSFIRE);
                // The ball waits still aside, so A shoots.
                ballclass b = s.Canvas.balls[0];
                b.glued = false;
                b.setPosition(300, 500);
                b.setXspeed(0);
                b.setYspeed(0);
                int shots = Session.Played("lasersound");
                s.Press(Buttons.A);
                Assert.Equal(shots + 1, Session.Played("lasersound"));
                // Shots leave the list once they hit; tile 51 breaks at one hit, as the tile test
                // in GameTests shows.
                for (int i = 0; i < 60 && s.Canvas.shots.Count > 0; i++)
                    s.Frames(1);
                Assert.Empty(s.Canvas.shots);
                Assert.Equal(0, s.Canvas.bricks.getCell(7, 3));
            }
        }

        [Fact]
        public void AGluePadHoldsTheBallUntilA()
        {
            using (Session s = Game())
            {
                Catch(s, gamecanvas.BONUSGLUE);
                // Catch left the ball glued, so this first A throws it off the pad and the glue is
                // then tried on a ball that falls back.
                s.Press(Buttons.A);
                ballclass b = s.Canvas.balls[0];
                Pad pad = s.Canvas.pads[0];
                // 20 px right of the pad's left end and 30 px above it, falling 5 px a frame, the
                // ball meets the pad well within 60 frames and must stay at that offset rather
                // than being centred.
                b.setPosition(pad.getX() + 20, pad.getY() - 30);
                b.setXspeed(0);
                b.setYspeed(5);
                s.Frames(60);
                Assert.True(b.glued);
                Assert.Equal(pad.getX() + 20, b.getX());
                s.Press(Buttons.A);
                Assert.False(b.glued);
                Assert.True(b.getY() < pad.getY() - 100);
            }
        }

        [Fact]
        public void APowerballBreaksEveryBrickAtOnceAndGoesOn()
        {
            // Tile 20 takes four hits in GameTests; here it goes at once, along with the tile 1
            // brick above it at (7, 5), in one upward pass.
            using (Session s = Game(7, 6, 20, 7, 5, 1))
            {
                Catch(s, gamecanvas.BONUSPOWERBALL);
                ballclass b = s.Canvas.balls[0];
                Assert.Equal(ballclass.POWERBALL, b.getType());
                b.glued = false;
                // y 308 is 4 px below row 6, which spans 272 to 304.
                b.setPosition(128 + 7 * 64 + 24, 80 + 7 * 32 + 4);
                b.setXspeed(0);
                b.setYspeed(-5);
                s.Frames(12);
                Assert.Equal(0, s.Canvas.bricks.getCell(7, 6));
                Assert.Equal(0, s.Canvas.bricks.getCell(7, 5));
                // Still moving up: the powerball goes through rather than bouncing.
                Assert.True(b.getYspeed() < 0);
            }
        }

        [Fact]
        public void ANewBallSlowMotionAndTheMultipliers()
        {
            using (Session s = Game())
            {
                int newBalls = Session.Played("new ball");
                Catch(s, gamecanvas.BONUSNEWBALL);
                Assert.Equal(2, s.Canvas.balls.Count);
                Assert.Equal(newBalls + 1, Session.Played("new ball"));
                // The second ball is taken out of both the layer manager and the list, leaving one
                // ball in play for the catches that follow.
                s.Canvas.lm.remove(s.Canvas.balls[1]);
                s.Canvas.balls.RemoveAt(1);

                Catch(s, gamecanvas.BONUSSLOWMOTION);
                // Slow motion is set on every ball in play.
                Assert.True(s.Canvas.balls.All(b => b.slowMotion));

                Catch(s, gamecanvas.BONUSX3);
                Assert.Equal(3, ballclass.getMultiplier());
                Assert.True(s.Shows("x3"));
                // With the x3 multiplier, adding 100 points gives 300.
                s.Canvas.balls[0].addPoints(100);
                Assert.Equal(300, ballclass.getPoints());
                // A later x2 catch puts x2 on screen.
                Catch(s, gamecanvas.BONUSX2);
                Assert.True(s.Shows("x2"));
            }
        }

        [Fact]
        public void TheFirstStageHidesEveryKindOfBonus()
        {
            using (Session s = new Session())
            {
                s.FastPlay();
                System.Collections.Generic.HashSet<int> kinds = new System.Collections.Generic.HashSet<int>();
                // Level indices 0 to 4 make the first stage: GameTests sees clearing index 4 lead
                // on to STAGE 2 - LEVEL 6.
                for (int level = 0; level < 5; level++)
                {
                    s.Canvas.startNewGame(0, level, false);
                    // Each non-zero entry of the map is a hidden bonus kind, and across the five
                    // levels every kind from 1 to 9 must appear.
                    foreach (byte kind in gamecanvas.entityMap)
                        if (kind > 0)
                            kinds.Add(kind);
                }
                Assert.Equal(Enumerable.Range(1, 9), kinds.OrderBy(k => k));
            }
        }
    }
}
