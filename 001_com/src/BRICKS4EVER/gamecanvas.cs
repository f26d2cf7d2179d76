using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Sasquatch.helpers;
using Sasquatch.helpers.input;
using com.RP.custom;
using com.RP.gui;
using com.RP.custom.media;
using Utils = com.RP.tools.Utils;

namespace BRICKS4EVER
{
    /// <summary>
    /// The game's canvas: it shows the menus (mainmenu) and the game, hands them the key presses,
    /// and keeps the progress and options, saving them whenever they change.
    /// </summary>
    public class gamecanvas : GameCanvas
    {
        public static bool isTrial = true;
        public static gamesounds gs;
        /// <summary>
        /// The hidden bonuses of the level, by column and row.
        /// </summary>
        public static byte[,] entityMap;

        public bool canBuy;
        public bool enableBack = true;
        public bool popcapeffectEnabled = true;
        public int GameMode;
        /// <summary>
        /// The 1-based number of the level being played.
        /// </summary>
        public int thelevel;
        /// <summary>
        /// Per mode, the highest unlocked stage (0-based).
        /// </summary>
        public int[] STunlocked = new int[7];
        /// <summary>
        /// Per mode (Classic, CoOp Classic, Zen, CoOp Zen, 4ever) and stage, the record.
        /// </summary>
        public int[][] STAGERECORD = new int[5][];
        /// <summary>
        /// Per mode and level, the points of the level (Bipolar: its bipolarity in %).
        /// </summary>
        public int[][] STmodepoints = new int[7][];
        public SaveGameStorage storage;

        /// <summary>
        /// The table: a grid of 64x32 bricks, the pads below it.
        /// </summary>
        const int CELLW = 64;
        const int CELLH = 32;
        const int TABLEX = 128;
        const int TABLEY = 80;
        const int PADY = 650;
        const int PADSPEED = 12;
        const int LIVES = 3;
        /// <summary>
        /// The ball's speed in pixels a move (it moves twice a frame); Zen's is slower.
        /// </summary>
        const float BALLSPEED = 5f;
        const float ZENSPEED = 3f;
        /// <summary>
        /// 4ever's table reaches down to the pads' row; a new row enters every ROWFRAMES frames.
        /// </summary>
        const int FOREVERROWS = 18;
        const int ROWFRAMES = 900;
        const string LEVELS = "levels.dat";
        /// <summary>
        /// The bonuses that the level file hides ("E" cells); each shows as its row of the bonus
        /// sheet.
        /// </summary>
        internal const int BONUSLARGE = 1;
        internal const int BONUSSMALL = 2;
        internal const int BONUSFIRE = 3;
        internal const int BONUSGLUE = 4;
        internal const int BONUSPOWERBALL = 5;
        internal const int BONUSNEWBALL = 6;
        internal const int BONUSSLOWMOTION = 7;
        internal const int BONUSX2 = 8;
        internal const int BONUSX3 = 9;

        mainmenu menu;
        bool playing;
        bool paused;
        bool music = true;
        /// <summary>
        /// The progress as it was last loaded or saved.
        /// </summary>
        string saved;

        internal XTiledLayer bricks;
        internal LayerManager lm;
        internal List<Pad> pads = new List<Pad>();
        internal List<ballclass> balls = new List<ballclass>();
        internal List<ballclass> shots = new List<ballclass>();
        internal List<Sprite> capsules = new List<Sprite>();
        Image bonusSheet;
        /// <summary>
        /// Where each glued ball sits on its pad, from the pad's left edge.
        /// </summary>
        Dictionary<ballclass, float> glueAt = new Dictionary<ballclass, float>();
        internal int lives;
        /// <summary>
        /// The breakable bricks of the stage's five levels, those of the level at its start, and
        /// those destroyed in the stage's earlier levels (Zen's record is the share destroyed).
        /// </summary>
        int stageBricks;
        int levelBricks;
        int stageDestroyed;
        /// <summary>
        /// 4ever: the rows cleared, the frames until the next row and which rows hold bricks.
        /// </summary>
        internal int rowsCleared;
        internal int nextRow;
        bool[] rowFull;
        Random random = new Random();
        /// <summary>
        /// The text that a finished game shows for endFrames frames before the menu returns.
        /// </summary>
        internal string ending;
        int endFrames;

        public gamecanvas(Game game)
            : base(game)
        {
            bloomSettingsIndex = 6;
            for (int i = 0; i < STAGERECORD.Length; i++)
                STAGERECORD[i] = new int[10];
            for (int i = 0; i < STmodepoints.Length; i++)
                STmodepoints[i] = new int[50];
            gs = new gamesounds("", this);
            storage = new SaveGameStorage(game, "bricks4ever");
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            menu = new mainmenu(this);
        }

        public override void Update(GameTime time)
        {
            // The buy screen covers the canvas and takes the pads while it shows.
            BuyMe buy = buyScreen();
            Visible = buy == null || !buy.Enabled;
            if (!Visible)
                return;
            if (playing)
                paintGame();
            else
                menu.paint(g, getWidth(), getHeight());
            base.Update(time);
            // Music that is switched on again plays the theme of the screen.
            if (gamesounds.MUSICSTATE && !music)
                gs.playTheme(playing ? 2 : 1);
            music = gamesounds.MUSICSTATE;
            saveProgress();
        }

        /// <summary>
        /// Each new press of player i: the game takes it while it runs, the menus otherwise.
        /// </summary>
        protected override void keyPressed(int i, int keyCode)
        {
            base.keyPressed(i, keyCode);
            if (playing && !paused)
            {
                if (keyCode == KEY_B)
                    pause(true);
                else if (keyCode == FIRE && i < pads.Count)
                    launch(pads[i]);
            }
            else
                menu.userinput(keyCode, getGameAction(keyCode));
        }

        /// <summary>
        /// Forgets the keys held, so that a press handled once is not seen again.
        /// </summary>
        public static void resetKeybuff()
        {
            foreach (PLAYER p in Players.P)
            {
                p.inputStatus.keyState = 0;
                p.inputStatus.keyReleaseState = 0;
            }
        }

        public void loadSavedGame()
        {
            SaveGame sg = (SaveGame)storage.Load(typeof(SaveGame));
            if (sg != null)
            {
                STAGERECORD = sg.STAGERECORD;
                STunlocked = sg.STunlocked;
                STmodepoints = sg.STmodepoints;
                bloomSettingsIndex = sg.bloomSettingsIndex;
                gamesounds.managesounds(sg.MUSICSTATE, sg.SOUNDSTATE);
            }
            saved = progress();
        }

        string progress()
        {
            string p = string.Join(",", STunlocked) + ";" + bloomSettingsIndex + ";" + gamesounds.MUSICSTATE + ";" + gamesounds.SOUNDSTATE;
            foreach (int[] r in STAGERECORD)
                p += ";" + string.Join(",", r);
            foreach (int[] r in STmodepoints)
                p += ";" + string.Join(",", r);
            return p;
        }

        void saveProgress()
        {
            if (!storage.isLoaded() || progress() == saved)
                return;
            SaveGame sg = new SaveGame();
            sg.STAGERECORD = STAGERECORD;
            sg.STunlocked = STunlocked;
            sg.STmodepoints = STmodepoints;
            sg.bloomSettingsIndex = bloomSettingsIndex;
            sg.MUSICSTATE = gamesounds.MUSICSTATE;
            sg.SOUNDSTATE = gamesounds.SOUNDSTATE;
            storage.Save(sg);
            saved = progress();
        }

        BuyMe buyScreen()
        {
            foreach (object c in Game.Components)
                if (c is BuyMe)
                    return (BuyMe)c;
            return null;
        }

        /// <summary>
        /// In the trial the buy screen shows; the full version ends.
        /// </summary>
        public void quitGame()
        {
            if (isTrial)
            {
                BuyMe.select(0);
                buyScreen().Enabled = true;
            }
            else
                Game.Exit();
        }

        /// <summary>
        /// Pausing shows the pause menu over a running game; in the menus it does nothing.
        /// </summary>
        public void pause(bool p)
        {
            if (!playing)
                return;
            if (p && !paused)
                menu.pausemenu();
            paused = p;
        }

        public void startNewGame(int mode, int lev, bool load)
        {
            GameMode = mode;
            thelevel = lev + 1;
            lives = LIVES;
            ending = null;
            stageBricks = 0;
            rowsCleared = 0;
            nextRow = ROWFRAMES;
            ballclass.resetPoints();
            ballclass.setImages(Image.createImage("ball"), Image.createImage("powerball"), Image.createImage("fireball"),
                Image.createImage("explosion"), Image.createImage("explode"), Image.createImage("sparks"));
            // CoOp: player two's pad; Bipolar: a second pad of the one player.
            pads.Clear();
            pads.Add(newPad(0));
            if (GameMode == 1 || GameMode == 3)
                pads.Add(newPad(1));
            if (GameMode == 6)
                pads.Add(newPad(0));
            startLevel();
            playing = true;
            paused = false;
            gs.playTheme(2);
        }

        public void exitGame()
        {
            if (ending == null)
                keepRecord();
            playing = false;
            paused = false;
            menu.restart("", "");
        }

        Pad newPad(int player)
        {
            Pad pad = new Pad(padLooks(1), new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, Pad.NORMAL);
            if (player > 0)
                pad.addPad2Resources(padLooks(player + 1));
            pad.setPlayer(player);
            pad.setPosition(TABLEX + (CELLW * 16 / (pads.Count + 1) - pad.getWidth()) / 2 + pads.Count * CELLW * 8, PADY);
            return pad;
        }

        /// <summary>
        /// A player's pad images by Pad type: normal, large, small, then the fire and glue looks
        /// of each size.
        /// </summary>
        static Image[] padLooks(int player)
        {
            Image normal = Image.createImage("pad" + player);
            Image large = Image.createImage("pad" + player + "_large");
            Image small = Image.createImage("pad" + player + "_small");
            return new Image[] { normal, large, small, normal, large, small, normal, large, small };
        }

        /// <summary>
        /// Reads the level thelevel from the level file: its bricks ("B") and hidden bonuses ("E").
        /// </summary>
        void startLevel()
        {
            byte[,] cells = levelLayer(thelevel, 0);
            entityMap = levelLayer(thelevel, 2);
            if (GameMode == 4)
            {
                cells = grow(cells);
                entityMap = grow(entityMap);
            }
            bricks = new XTiledLayer(cells.GetLength(0), cells.GetLength(1), Image.createImage("bricks"), CELLW, CELLH);
            for (int c = 0; c < bricks.getColumns(); c++)
                for (int r = 0; r < bricks.getRows(); r++)
                    bricks.setCell(c, r, cells[c, r]);
            bricks.setPosition(TABLEX, TABLEY);
            // No wall below: a ball that falls past the pads is lost.
            Utils.setArea(TABLEX, TABLEY, TABLEX + bricks.getWidth(), 10000);
            lm = new LayerManager();
            lm.setViewWindow(0, 0, getWidth(), getHeight());
            lm.append(bricks);
            foreach (Pad pad in pads)
            {
                lm.append(pad);
                pad.bounces = 0;
            }
            if (stageBricks == 0 || (thelevel - 1) % 5 == 0)
            {
                stageBricks = 0;
                stageDestroyed = 0;
                for (int level = (thelevel - 1) / 5 * 5 + 1; level <= (thelevel - 1) / 5 * 5 + 5; level++)
                    stageBricks += countBreakable(levelLayer(level, 0));
            }
            else
                stageDestroyed += levelBricks;
            levelBricks = bricksLeft();
            rowFull = new bool[bricks.getRows()];
            for (int r = 0; r < rowFull.Length; r++)
                rowFull[r] = rowBricks(r) > 0;
            ballclass.resetExplosion();
            shots.Clear();
            capsules.Clear();
            serve();
        }

        byte[,] levelLayer(int level, int layer)
        {
            using (FileStream f = getResourceAsStream(LEVELS))
                return Utils.getTileMap(f, "L" + level, layer);
        }

        /// <summary>
        /// The layer with rows added below, down to the pads.
        /// </summary>
        static byte[,] grow(byte[,] layer)
        {
            byte[,] grown = new byte[layer.GetLength(0), FOREVERROWS];
            for (int c = 0; c < layer.GetLength(0); c++)
                for (int r = 0; r < layer.GetLength(1); r++)
                    grown[c, r] = layer[c, r];
            return grown;
        }

        /// <summary>
        /// A new life: the pads lose their bonuses and each gets a ball resting on it.
        /// </summary>
        void serve()
        {
            foreach (ballclass b in balls)
                lm.remove(b);
            balls.Clear();
            glueAt.Clear();
            foreach (Pad pad in pads)
            {
                pad.isLARGE = pad.isSMALL = pad.isGLUE = pad.isFiring = false;
                pad.setType(Pad.NORMAL);
                ballclass b = newBall(pad, ballclass.STANDARD, balls);
                glue(b, pad, b.getX() - pad.getX());
            }
        }

        /// <summary>
        /// A ball (or a shot) leaving the middle of the pad upwards.
        /// </summary>
        ballclass newBall(Pad pad, int type, List<ballclass> list)
        {
            ballclass b = new ballclass(type, 1, 1);
            b.setLayers(bricks);
            b.setSounds(gs);
            b.setModifier(s => Utils.EntityPhisycs((ballclass)s));
            b.setActive(true);
            b.setPosition(pad.getX() + (pad.getWidth() - b.getWidth()) / 2, pad.getY() - b.getHeight());
            b.setXspeed(type == ballclass.FIRE ? 0 : speed() * 0.6f);
            b.setYspeed(type == ballclass.FIRE ? -2 * BALLSPEED : -speed() * 0.8f);
            list.Add(b);
            lm.append(b);
            return b;
        }

        void glue(ballclass b, Pad pad, float at)
        {
            b.glued = true;
            b.isGluedTo = pads.IndexOf(pad);
            glueAt[b] = at;
        }

        /// <summary>
        /// A on a pad sends off the balls that rest on it; a fire pad with none shoots.
        /// </summary>
        void launch(Pad pad)
        {
            bool launched = false;
            foreach (ballclass b in balls)
                if (b.glued && b.isGluedTo == pads.IndexOf(pad))
                {
                    b.glued = false;
                    launched = true;
                }
            if (!launched && pad.isFiring)
            {
                newBall(pad, ballclass.FIRE, shots);
                gs.playSoundFX(11);
            }
        }

        /// <summary>
        /// One frame of play: the pads follow their sticks and d-pads, the balls move, bounce off
        /// the pads and fall, and the level ends when no breakable brick is left.
        /// </summary>
        void play()
        {
            // Bipolar: one player moves the left pad in the left half with the left stick and the
            // right pad in the right half with the right stick; LT and RT launch and fire.
            bool bipolar = GameMode == 6;
            for (int i = 0; i < pads.Count; i++)
            {
                InputStatus input = Players.P[bipolar ? 0 : i].inputStatus;
                bool right = bipolar && i == 1;
                float dx = (right ? input.P1_RSTICK.X : input.P1_LSTICK.X) * PADSPEED;
                if (!right && input.gamepad != null && input.gamepad.State.DPad.Left == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                    dx = -PADSPEED;
                if (!right && input.gamepad != null && input.gamepad.State.DPad.Right == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                    dx = PADSPEED;
                int left = TABLEX + (right ? bricks.getWidth() / 2 : 0);
                int width = bipolar ? bricks.getWidth() / 2 : bricks.getWidth();
                pads[i].setPosition(Math.Clamp(pads[i].getX() + dx, left, left + width - pads[i].getWidth()), PADY);
            }
            if (bipolar && Players.P[0].inputStatus.P1_LT)
                launch(pads[0]);
            if (bipolar && Players.P[0].inputStatus.P1_RT)
                launch(pads[1]);
            foreach (ballclass b in balls.ToArray())
            {
                if (b.glued)
                {
                    Pad pad = pads[b.isGluedTo];
                    // Painting moves the ball by its speed, which brings it to its place.
                    b.setPosition(pad.getX() + glueAt[b] - b.getXspeed(), pad.getY() - b.getHeight() - b.getYspeed());
                }
                java.util.Stack hits = b.update((int)bricks.getX(), (int)bricks.getY());
                // Zen keeps the ball at one slow speed.
                float v = new Vector2(b.getXspeed(), b.getYspeed()).Length();
                if (zen() && v > 0)
                {
                    b.setXspeed(b.getXspeed() * ZENSPEED / v);
                    b.setYspeed(b.getYspeed() * ZENSPEED / v);
                }
                if (hits != null)
                    foreach (int[] hit in hits)
                        if (hit[0] > 0 && entityMap[hit[1], hit[2]] == hit[0])
                            release(hit[0], hit[1], hit[2]);
                foreach (Pad pad in pads)
                    bounce(b, pad);
                if (b.getY() > getHeight())
                {
                    balls.Remove(b);
                    lm.remove(b);
                    gs.playSoundFX(6);
                }
            }
            foreach (ballclass shot in shots.ToArray())
            {
                shot.update((int)bricks.getX(), (int)bricks.getY());
                if (!shot.isActive())
                {
                    shots.Remove(shot);
                    lm.remove(shot);
                }
            }
            foreach (Sprite capsule in capsules.ToArray())
            {
                Pad catcher = pads.Find(pad => pad.getBaseRectangle().Intersects(capsule.getBaseRectangle()));
                if (catcher != null)
                    apply(capsule.getFrameSequence()[0] / 12 + 1, catcher);
                if (catcher != null || capsule.getY() > getHeight())
                {
                    capsules.Remove(capsule);
                    lm.remove(capsule);
                }
            }
            // CoOp Classic and Bipolar need a ball a pad; Zen's lives never run out.
            if (balls.Count == 0 || (balls.Count < pads.Count && (GameMode == 1 || GameMode == 6)))
            {
                if (!zen())
                    lives--;
                if (lives == 0)
                    endGame("GAME OVER");
                else
                    serve();
            }
            else if (GameMode == 4)
                forever();
            else if (bricksLeft() == 0)
                levelCleared();
        }

        bool zen()
        {
            return GameMode == 2 || GameMode == 3;
        }

        float speed()
        {
            return zen() ? ZENSPEED : BALLSPEED;
        }

        /// <summary>
        /// 4ever: rows that lose their last breakable brick count as cleared; a new row enters at
        /// the top when it is time or the table is empty, and bricks pushed down to the pads' row
        /// end the game.
        /// </summary>
        void forever()
        {
            for (int r = 0; r < rowFull.Length; r++)
                if (rowFull[r] && rowBricks(r) == 0)
                {
                    rowFull[r] = false;
                    rowsCleared++;
                }
            if (--nextRow > 0 && bricksLeft() > 0)
                return;
            nextRow = ROWFRAMES;
            for (int r = bricks.getRows() - 1; r >= 0; r--)
                for (int c = 0; c < bricks.getColumns(); c++)
                {
                    bricks.setCell(c, r, r == 0 ? 50 + random.Next(11) : bricks.getCell(c, r - 1));
                    entityMap[c, r] = r == 0 ? (byte)0 : entityMap[c, r - 1];
                }
            entityMap[random.Next(bricks.getColumns()), 0] = (byte)(1 + random.Next(BONUSX3));
            Array.Copy(rowFull, 0, rowFull, 1, rowFull.Length - 1);
            rowFull[0] = true;
            for (int c = 0; c < bricks.getColumns() && ending == null; c++)
                if (bricks.getCell(c, bricks.getRows() - 1) != 0)
                    endGame("GAME OVER");
        }

        /// <summary>
        /// A falling ball that meets a pad goes back up, more to the side the farther from the
        /// pad's middle it hits.
        /// </summary>
        void bounce(ballclass b, Pad pad)
        {
            if (b.glued || b.getYspeed() <= 0 || !b.getBaseRectangle().Intersects(pad.getBaseRectangle())
                || b.getY() + b.getHeight() > pad.getY() + pad.getHeight())
                return;
            float half = pad.getWidth() / 2f;
            float offset = Math.Clamp((b.getX() + b.getWidth() / 2f - pad.getX() - half) / half, -1, 1);
            float xspeed = speed() * 0.8f * offset;
            b.setXspeed(xspeed);
            b.setYspeed(-(float)Math.Sqrt(speed() * speed() - xspeed * xspeed));
            b.setPosition(b.getX(), pad.getY() - b.getHeight());
            b.lastPad = pads.IndexOf(pad);
            pad.bounces++;
            gs.playSoundFX(2);
            if (pad.isGLUE)
                glue(b, pad, b.getX() - pad.getX());
        }

        /// <summary>
        /// The bonus hidden in the cell falls from it as a capsule; the cell's bonus is used up.
        /// </summary>
        void release(int kind, int column, int row)
        {
            entityMap[column, row] = 0;
            if (bonusSheet == null)
                bonusSheet = Image.createImage("bonus");
            Sprite capsule = new Sprite(bonusSheet, bonusSheet.getWidth() / 12, bonusSheet.getHeight() / 13);
            int[] frames = new int[12];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = (kind - 1) * 12 + i;
            capsule.setFrameSequence(frames);
            capsule.autoNextFrame(true);
            capsule.setPosition(bricks.getX() + column * CELLW + (CELLW - capsule.getWidth()) / 2, bricks.getY() + row * CELLH);
            capsule.setYspeed(3);
            capsules.Add(capsule);
            lm.append(capsule);
        }

        /// <summary>
        /// The bonus of a capsule that a pad catches.
        /// </summary>
        void apply(int kind, Pad pad)
        {
            gs.playSoundFX(5);
            switch (kind)
            {
                case BONUSLARGE:
                    pad.setType(Pad.LARGE);
                    break;
                case BONUSSMALL:
                    pad.setType(Pad.SMALL);
                    break;
                case BONUSFIRE:
                    pad.setType(Pad.FIRE);
                    break;
                case BONUSGLUE:
                    pad.setType(Pad.GLUE);
                    break;
                case BONUSPOWERBALL:
                    foreach (ballclass b in balls)
                        b.setType(ballclass.POWERBALL);
                    break;
                case BONUSNEWBALL:
                    newBall(pad, ballclass.STANDARD, balls);
                    gs.playSoundFX(4);
                    break;
                case BONUSSLOWMOTION:
                    foreach (ballclass b in balls)
                    {
                        b.slowMotion = true;
                        b.slowTime = java.lang.system.currentTimeMillis();
                    }
                    break;
                case BONUSX2:
                    ballclass.setMultiplier(2);
                    break;
                case BONUSX3:
                    ballclass.setMultiplier(3);
                    break;
            }
        }

        static bool breakable(int cell)
        {
            return Utils.tiles[cell] != Utils.NULL && Utils.tiles[cell] != Utils.UNBRICKABLE;
        }

        static int countBreakable(byte[,] cells)
        {
            int n = 0;
            foreach (byte cell in cells)
                if (breakable(cell))
                    n++;
            return n;
        }

        internal int bricksLeft()
        {
            int left = 0;
            for (int r = 0; r < bricks.getRows(); r++)
                left += rowBricks(r);
            return left;
        }

        int rowBricks(int row)
        {
            int n = 0;
            for (int c = 0; c < bricks.getColumns(); c++)
                if (breakable(bricks.getCell(c, row)))
                    n++;
            return n;
        }

        void levelCleared()
        {
            // Bipolar: the level's bipolarity, the smaller share of the pads' rebounds over the
            // larger.
            if (GameMode == 6)
            {
                int most = Math.Max(pads[0].bounces, pads[1].bounces);
                if (most > 0)
                    STmodepoints[6][thelevel - 1] = Math.Max(STmodepoints[6][thelevel - 1], 100 * Math.Min(pads[0].bounces, pads[1].bounces) / most);
            }
            if (thelevel % 5 == 0)
            {
                keepRecord();
                STunlocked[GameMode] = Math.Max(STunlocked[GameMode], Math.Min(thelevel / 5, 9));
            }
            if (thelevel == 50)
            {
                gs.playTheme(3);
                endGame("YOU WIN");
                return;
            }
            thelevel++;
            startLevel();
        }

        /// <summary>
        /// The stage's record keeps the best: the score, Zen's share of the stage's bricks
        /// destroyed (%), 4ever's rows cleared. Bipolar keeps its levels' bipolarity instead.
        /// </summary>
        void keepRecord()
        {
            int stage = (thelevel - 1) / 5;
            int value = ballclass.getPoints();
            if (GameMode == 6)
                return;
            if (zen())
                value = (stageDestroyed + levelBricks - bricksLeft()) * 100 / stageBricks;
            if (GameMode == 4)
            {
                stage = 0;
                value = rowsCleared;
            }
            if (value > STAGERECORD[GameMode][stage])
            {
                STAGERECORD[GameMode][stage] = value;
                gs.playSoundFX(12);
            }
        }

        void endGame(string text)
        {
            keepRecord();
            ending = text;
            endFrames = 180;
        }

        void paintGame()
        {
            if (paused)
            {
                menu.paint(g, getWidth(), getHeight());
                return;
            }
            if (ending == null)
            {
                play();
                ballclass.time++;
                lm.paint(g, 0, 0);
            }
            else if (--endFrames == 0)
            {
                exitGame();
                return;
            }
            g.setColor(uint.MaxValue);
            font hud = font.getFont("nsfont");
            hud.drawstring(g, "SCORE " + ballclass.getPoints(), TABLEX, 30);
            hud.drawstring(g, "LIVES " + lives, 580, 30);
            if (ballclass.getMultiplier() > 1)
                hud.drawstring(g, "x" + ballclass.getMultiplier(), 760, 30);
            if (GameMode == 4)
                hud.drawstring(g, "ROWS " + rowsCleared, 900, 30);
            else
                hud.drawstring(g, "STAGE " + ((thelevel - 1) / 5 + 1) + " - LEVEL " + thelevel, 900, 30);
            if (ending != null)
                font.getFont("f_menu").drawstring(g, ending, (getWidth() - font.getFont("f_menu").stringWidth(ending)) / 2, getHeight() / 2);
        }
    }
}
