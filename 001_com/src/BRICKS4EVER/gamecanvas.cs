using System;
using Microsoft.Xna.Framework;
using javax.microedition.lcdui.game;
using Sasquatch.helpers;
using Sasquatch.helpers.input;
using com.RP.gui;
using com.RP.custom.media;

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

        mainmenu menu;
        bool playing;
        bool paused;
        bool music = true;
        /// <summary>
        /// The progress as it was last loaded or saved.
        /// </summary>
        string saved;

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
            menu.paint(g, getWidth(), getHeight());
            base.Update(time);
            // Music that is switched on again plays the theme of the screen.
            if (gamesounds.MUSICSTATE && !music)
                gs.playTheme(playing ? 2 : 1);
            music = gamesounds.MUSICSTATE;
            saveProgress();
        }

        protected override void keyPressed(int keyCode)
        {
            base.keyPressed(keyCode);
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
            playing = true;
            paused = false;
        }

        public void exitGame()
        {
            playing = false;
            paused = false;
            menu.restart("", "");
        }
    }
}
