/*
 * Runs the game's front end: a timed splash, a press-to-start screen, a five-screen intro story,
 * then text menus (main, pause, options, single, multi) and a card-style stage picker. The owner
 * calls paint every frame and userinput on key events. Both read the same state (menumode,
 * menuIdx, stagesIdx, storyteller, message and the overlay flags): paint advances the timed phases
 * and userinput moves between them. init switches modes, swaps in the item and help arrays, loads
 * images once and resets the cursor. Menu picks end either in init for a submenu or in newGame,
 * which hides the menu and hands control to the canvas.
 */
using System;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Sasquatch.helpers.input;
using com.RP.custom.media;
using Sasquatch.helpers;
using Microsoft.Xna.Framework.Graphics;
using BRICKS4EVER;

namespace com.RP.gui
{
    public class mainmenu
    {
        /// <summary>
        /// Mode values select the item array in init and the branch in userinput. NULLMENU is
        /// passed as comingfrom when the opened menu has no return target.
        /// </summary>
        public const int NULLMENU = -1;

        public const int MAINMENUMODE = 0;

        public const int PAUSEMENUMODE = 1;

        public const int OPTIONMENUMODE = 2;

        public const int STAGESMENUMODE = 3;

        public const int SINGLEMENUMODE = 4;

        public const int MULTIMENUMODE = 5;

        /// <summary>
        /// Static, so one open box is shared by every instance. While it is non-null it takes over
        /// painting below the title and all menu input, and it is cleared once its paint returns
        /// true.
        /// </summary>
        private static messagebox message = null;

        private int[] muovi = new int[10] { 0, 1, 2, 3, 4, 4, 3, 2, 1, 0 };

        /// <summary>
        /// Mode to reopen when a Back item is chosen. Opening a submenu stores the current mode
        /// here, and going back passes NULLMENU.
        /// </summary>
        private int comingfrom = NULLMENU;

        /// <summary>
        /// Style passed to every message box this class creates.
        /// </summary>
        private static int mbstyle = messagebox.MB_SCROLL;

        /// <summary>
        /// Width and height are cached by paint for userinput's box sizing. userinput ignores keys
        /// until paint has cleared startupTime, so both are set before any box is built.
        /// </summary>
        private static int width;

        private static int height;

        /// <summary>
        /// When true, paint draws nothing. newGame and Resume set it, and only init clears it.
        /// </summary>
        private bool hide = false;

        /// <summary>
        /// Current item spacing in pixels for the menu's slide-in. init resets it to 0 and each
        /// paint adds 2 until it reaches one line height.
        /// </summary>
        private int muovipos = 0;

        /// <summary>
        /// Item array of the active mode. It refers to a static array, so label edits (Sound,
        /// Visual Fx, item 8) persist for later visits.
        /// </summary>
        private string[] theMenu;

        /// <summary>
        /// Help texts of the active mode, indexed by menuIdx. An empty entry means no help hint is
        /// shown and X does nothing.
        /// </summary>
        private static string[] modehelptxt;

        private static string[] mainMenu = new string[9] { "Fast Play", "Single Play", "Multiplayer", "Options", "Quit", "Credits", "Controls", "Hall Of Fame", "BuyMe" };

        private static string[] pauseMenu = new string[3] { "Resume", "Options", "Quit" };

        private static string[] pauseMenuSkip = new string[4] { "Resume", "Options", "Quit", "Skip Level" };

        private static string[] optionsMenu = new string[3] { "Back", "Visual Fx: NORMAL", "Sound ON" };

        private static string[] singleMenu = new string[5] { "Classic", "Zen mode", "4ever mode", "Bipolar", "Back" };

        private static string[] multiMenu = new string[3] { "CoOp Classic", "CoOp Zen", "Back" };

        private static string tSound = "Sound";

        private static string tBack = "BackGround: ";

        private static string[] mainMenuhelptxt = new string[9]
        {
            "Begin to play faster than light with the classic mode. Start with the first level and have fun!",
            "Select one of the three modes and start a solo play.",
            "Choose a CoOp mode and play with a friend, you need at least two controllers to play.",
            "Change the game's look and/or turn on/off the sounds and the music.",
            "",
            "",
            "",
            "",
            ""
        };

        private static string[] singleMenuhelptxt = new string[5]
        {
            "Select a stage and destroy all the bricks advancing level after level.#Collect the bonuses to advance, beat every record and unlock all the 50 levels of the 10 stages.",
            "Relax, breath and destroy bricks, this is all, nothing else matters.# Play with infinite lives and with the constant ball speed of this slow paced mode and enjoy the simple pleasure of a stress-less brick breaker.#Find the hidden bonus to have more relax...",
            "Clear all the bricks row after row in this endless stage.#Collect the power-ups and attempt quicker and better in a endless challenge.",
            "For hardcore gamers only.#Play with two balls and control both the pads using LEFT and RIGHT stick. Use LT and RT to fire and launch the balls.",
            ""
        };

        private static string[] multiMenuhelptxt = new string[3]
        {
            "Cooperate with your friends to quicker clear the stage.#Be cautious, at least two balls are required or your team will loose a life.",
            "Relax with a friend, destroy tons of bricks and leave behind your stress, there are some hidden bonus, try to find them.",
            ""
        };

        private static string[] optionMenuhelptxt = new string[4] { "Back to the main menu.", "Change the game's look, try all the configuration and choose the one you like.", "Turn on/off the music and sounds", "Turn on/off the background" };

        /// <summary>
        /// All four entries are empty, so the pause menu never shows the help hint.
        /// </summary>
        private static string[] pauseMenuhelptxt = new string[4] { "", "", "", "" };

        private Image bgImage;

        private Image titleImage;

        private Image menubar;

        private Image getmoregames;

        /// <summary>
        /// Highlighted row in theMenu. It is reset to 0 by init and kept within 0..itemCount-1 by
        /// the up/down handling.
        /// </summary>
        private int menuIdx;

        /// <summary>
        /// Index of the front stage card, 0..9. It is reset by init and clamped by left/right.
        /// </summary>
        private int stagesIdx;

        private Sprite bonusSprite;

        private Image[] stages;

        private Image locked;

        private Image[] story = new Image[3];

        private Sprite xboxsymbols;

        /// <summary>
        /// Live falling bonus-sprite particles, each a double[6]: x, y, sheet row, zoom base, fall
        /// speed, animated column.
        /// </summary>
        private java.util.Stack particles;

        /// <summary>
        /// Active mode, one of the mode constants. It decides which branch paint draws and which
        /// branch userinput applies.
        /// </summary>
        private int menumode;

        public static gamesounds gs;

        private static java.util.Random randNum;

        private gamecanvas canvas;

        private bool playtheme = false;

        private Image splash;

        private Image stars;

        /// <summary>
        /// Splash timer start. Any value other than -1 means the splash phase is still running;
        /// paint resets it to -1 once the menu assets are loaded.
        /// </summary>
        private long startupTime = -1L;

        private Image controls;

        private bool profileloaded = false;

        private bool isunlocked = false;

        /// <summary>
        /// Makes the saved-storage setup start once and then continue across frames in paint.
        /// </summary>
        private bool StorageInit_requested = false;

        /// <summary>
        /// Intro screen counter. Values 0..4 show intro pages; from 5 on, the menus are live. FIRE
        /// increments it and B jumps it to 6.
        /// </summary>
        private int storyteller = 0;

        /// <summary>
        /// Set by the first FIRE press. Until then paint shows only the blinking start prompt and
        /// userinput ignores other keys.
        /// </summary>
        private bool firstKeyPressed = false;

        private bool showControls = false;

        /// <summary>
        /// Game mode handed to newGame from the stage picker: 0 classic, 1 co-op classic, 6
        /// bipolar, as set by the single and multi menus.
        /// </summary>
        private int gamemode;

        private bool showGMG = false;

        /// <summary>
        /// Five intro pages, one array of lines each, indexed by storyteller 0..4.
        /// </summary>
        private static string[][] introTXT = new string[5][]
        {
            new string[1] { "In the beginning was the darkness." },
            new string[3] { "When the Absolute Light that you - mankind calls Big Bang,", "created the Universe with its infinite and parallel", "dimensions." },
            new string[4] { "We're the Neons,", "light creatures born in the first istants of the universe's life.", "This is the story of the Neon Star,", "our first voyage between dimension." },
            new string[2] { "My name's Lumen Prox, Neon Star captain,", "and I'm calling call you humans to join us in the quest." },
            new string[3] { "Many obstacles wait us on the the way", "but the final reward will be great.", "Help us to sort out the chaos..." }
        };

        private static string[] theCredits = new string[1]
        {
            "#^:^c:BRICKS4EVER#^:@2009 Brightfield Studio#^:Ver. 1.2.5###^:^c:Code ^c:and ^c:Design: Paolo Verdi#^:^c:Arts: Anna Bianchi#^:^c:Levels ^c:and ^c:Cover: Luca Neri#^:^c:Special ^c:thanks: Marco Gialli##^:^a:info@studio.example#^:^a:http://www.studio.example"
        };

        private static string gfxPath = "";

        public mainmenu(int menumode, int comingfrom)
        {
            // Recording the time starts the splash phase, which paint times and userinput waits
            // on.
            this.startupTime = java.lang.system.currentTimeMillis();
            this.init(menumode, comingfrom);
        }

        public mainmenu(gamecanvas canvas)
        {
            // Same splash setup as the other constructor, plus the canvas that later reads
            // settings, records and game starts come from.
            this.startupTime = java.lang.system.currentTimeMillis();
            this.canvas = canvas;

            this.init(MAINMENUMODE, NULLMENU);
        }

        public void restart(string a, string b)
        {
            // Both parameters are ignored; this reopens the main menu from a clean cursor.
            this.init(MAINMENUMODE, NULLMENU);
        }

        public void pausemenu()
        {
            // Opens the pause menu. The Skip Level choice depends on the canvas's current mode and
            // level, decided in init.
            this.init(PAUSEMENUMODE, NULLMENU);
        }

        private void init(int menumode, int comingfrom)
        {
            // Clearing splash and the controls overlay means a reopened menu never shows leftover
            // overlays.
            splash = null;
            this.showControls = false;
            this.menumode = menumode;
            this.comingfrom = comingfrom;
            // The sound object is copied into the static field only when the canvas has one, so an
            // earlier reference is kept otherwise.
            if (gamecanvas.gs != null)
            {
                gs = gamecanvas.gs;
            }
            // Stage cards, the particle stack and the lock icon load together the first time only;
            // later init calls reuse them.
            if (this.stages == null)
            {
                this.stages = new Image[10];
                this.stages[0] = Image.createImage("Stage1");
                this.stages[1] = Image.createImage("Stage2");
                this.stages[2] = Image.createImage("Stage3");
                this.stages[3] = Image.createImage("Stage4");
                this.stages[4] = Image.createImage("Stage5");
                this.stages[5] = Image.createImage("Stage6");
                this.stages[6] = Image.createImage("Stage7");
                this.stages[7] = Image.createImage("Stage8");
                this.stages[8] = Image.createImage("Stage9");
                this.stages[9] = Image.createImage("Stage10");
                this.particles = new java.util.Stack();
                this.locked = Image.createImage("locked");
            }
            if (this.titleImage == null)
            {
                this.titleImage = Image.createImage("title1");
            }
            if (this.menubar == null)
            {
                this.menubar = Image.createImage("menubar");
            }
            if (this.xboxsymbols == null)
            {
                Image symbolsImage = Image.createImage("xboxControllerSymbols");
                // The symbols image is a strip of five equal frames side by side.
                this.xboxsymbols = new Sprite(symbolsImage, symbolsImage.getWidth() / 5, symbolsImage.getHeight());
            }
            if (this.bonusSprite == null)
            {
                Image bonusImage = Image.createImage("bonus");
                // The bonus sheet is a 12 by 13 grid, which matches the frame index arithmetic in
                // paint.
                this.bonusSprite = new Sprite(bonusImage, bonusImage.getWidth() / 12, bonusImage.getHeight() / 13);
            }
            this.muovipos = 0;
            switch (menumode)
            {
                case MAINMENUMODE:
                    this.theMenu = mainMenu;
                    modehelptxt = mainMenuhelptxt;
                    // On a return to the main menu after the start screen, the theme is restarted
                    // here; on the first pass paint starts it instead.
                    if (firstKeyPressed)
                    {
                        gs.playTheme(1);
                        this.playtheme = true;
                    }
                    break;
                case PAUSEMENUMODE:
                    // Skip Level is offered only in modes 0, 1 and 6 and while the current level
                    // is below the unlocked stage count times five. For example, with 2 stages
                    // unlocked, levels 0..9 get the extra item and level 10 does not.
                    if (!(this.canvas.GameMode == 0 || this.canvas.GameMode == 1 || this.canvas.GameMode == 6) || this.canvas.thelevel >= this.canvas.STunlocked[this.canvas.GameMode] * 5)
                    {
                        this.theMenu = pauseMenu;
                    }
                    else
                    {
                        this.theMenu = pauseMenuSkip;
                    }
                    modehelptxt = pauseMenuhelptxt;
                    break;
                case OPTIONMENUMODE:
                    this.theMenu = optionsMenu;
                    modehelptxt = optionMenuhelptxt;
                    // Refreshes the Visual Fx label from the canvas setting. Values 6..9 map to
                    // the four labels; any other value leaves the previous text.
                    if (this.canvas.bloomSettingsIndex == 6)
                    {
                        optionsMenu[1] = "Visual Fx: NORMAL";
                    }
                    else if (this.canvas.bloomSettingsIndex == 7)
                    {
                        optionsMenu[1] = "Visual Fx: LOW";
                    }
                    else if (this.canvas.bloomSettingsIndex == 8)
                    {
                        optionsMenu[1] = "Visual Fx: HIGH";
                    }
                    else if (this.canvas.bloomSettingsIndex == 9)
                    {
                        optionsMenu[1] = "Visual Fx: PSYCHEDELIC";

                    }
                    // The label reads ON only if both music and sound effects are on.
                    if (gamesounds.MUSICSTATE && gamesounds.SOUNDSTATE)
                    {
                        optionsMenu[2] = "Sound ON";
                    }
                    else
                    {
                        optionsMenu[2] = "Sound OFF";
                    }
                    break;
                case SINGLEMENUMODE:
                    this.theMenu = singleMenu;
                    modehelptxt = singleMenuhelptxt;
                    break;
                case MULTIMENUMODE:
                    this.theMenu = multiMenu;
                    modehelptxt = multiMenuhelptxt;
                    break;
            }
            // Every mode change starts with the cursor on the first item and the first stage card.
            this.menuIdx = 0;
            this.stagesIdx = 0;
            // One static generator, seeded once with the clock, is shared by all instances for
            // particle placement.
            if (randNum == null)
            {
                randNum = new java.util.Random();
                randNum.setSeed(java.lang.system.currentTimeMillis());
            }
            this.hide = false;
        }

        /// <summary>
        /// Draws one frame. The phases run in order: splash, press-to-start, storage loading, intro
        /// pages, then particles, title and the active menu or stage picker with overlays. Each
        /// early phase returns before the menu is drawn.
        /// </summary>
        public void paint(Graphics g, int Width, int Height)
        {
            if (this.hide)
            {
                return;
            }
            width = Width;
            height = Height;
            g.setColor(0xFF000000u);
            g.setClip(0, 0, width, height);
            // Splash phase. The first frame only loads the two images and returns; if loading
            // throws, it returns and tries again on the next frame.
            if (this.startupTime != -1L)
            {
                if (this.splash == null)
                {
                    try
                    {
                        this.bgImage = Image.createImage(gfxPath + "xboxmenubacklogo");
                        this.splash = Image.createImage(gfxPath + "logo");
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                // Shift binds looser than subtraction, so this halves the free space and centres
                // the logo.
                int splashX = width - this.splash.getWidth() >> 1;
                int splashY = height - this.splash.getHeight() >> 1;
                // For the first 3.5 s the splash is drawn. The next frame loads the menu images
                // and ends the phase, so userinput starts accepting keys.
                if (java.lang.system.currentTimeMillis() - this.startupTime < 3500L)
                {
                    if (this.bgImage != null)
                    {
                        g.drawImage(this.bgImage, 0, 0, Graphics.TOP | Graphics.LEFT);
                    }
                    g.drawImage(this.splash, splashX, splashY, Graphics.TOP | Graphics.LEFT);
                    return;
                }
                this.getmoregames = Image.createImage("gmg");
                this.stars = Image.createImage("space");
                this.bgImage = Image.createImage("menuback");
                for (int storyIdx = 0; storyIdx < this.story.Length; storyIdx++)
                {
                    this.story[storyIdx] = Image.createImage("story" + (storyIdx + 1));
                }
                this.startupTime = -1L;
                return;
            }
            else
            {
                // After the splash phase the logo image is released.
                this.splash = null;
                this.startupTime = -1L;
            }
            if (this.bgImage != null)
            {
                g.drawImage(this.bgImage, 0, 0, Graphics.TOP | Graphics.LEFT);
            }
            // Start screen. The theme starts once, guarded by playtheme, and the prompt is drawn
            // only in the second half of each second, so it blinks at 1 Hz.
            if (!this.firstKeyPressed)
            {
                if (!this.playtheme)
                {
                    gs.playTheme(1);
                }
                this.playtheme = true;
                g.setColor(uint.MaxValue);
                string startText = "| to start";
                if (java.lang.system.currentTimeMillis() % 1000L > 500L)
                {
                    font.getFont("nsfont").drawstring(g, startText, (width - font.getFont("nsfont").stringWidth(startText)) / 2, height / 5 * 4);
                }
                return;
            }
            // Saved data loads in stages over several frames: mark the request, call initStorage
            // each frame until storage reports inited, then call loadSavedGame until it reports
            // loaded.
            if (!this.canvas.storage.isLoaded())
            {
                if (!this.StorageInit_requested && !this.canvas.storage.isLoaded())
                {
                    this.StorageInit_requested = true;
                }
                if (this.StorageInit_requested && !this.canvas.storage.isInited())
                {
                    this.canvas.storage.initStorage(GameCanvas.P[0], "bricks4ever");
                }
                if (this.canvas.storage.isInited() && !this.canvas.storage.isLoaded())
                {
                    this.canvas.loadSavedGame();
                }
            }
            // Intro pages 0..4. Page 0 has centred text and no picture. Pages 1 to 3 draw story
            // images 0 to 2 over the star field, and page 4 reuses the last image.
            if (this.storyteller < 5)
            {
                int textX = 90;
                int textY = 520;
                if (this.storyteller == 0)
                {
                    textX = 300;
                    textY = 355;
                }
                else
                {
                    g.drawImage(this.stars, 0, 0, Graphics.TOP | Graphics.LEFT);
                }
                if (this.storyteller > 0 && this.storyteller < 4)
                {
                    g.drawImage(this.story[this.storyteller - 1], (width - this.story[this.storyteller - 1].getWidth()) / 2, 30, Graphics.TOP | Graphics.LEFT);
                }
                if (this.storyteller == 4)
                {
                    g.drawImage(this.story[2], (width - this.story[2].getWidth()) / 2, 30, Graphics.TOP | Graphics.LEFT);
                }
                g.setColor(uint.MaxValue);
                for (int line = 0; line < introTXT[this.storyteller].Length; line++)
                {
                    font.getFont("nsfont").drawstring(g, introTXT[this.storyteller][line], textX, textY + line * 30);
                }
                g.setColor(uint.MaxValue);
                string promptText = "| NEXT     ~ SKIP";
                // The first page offers only NEXT, although B skips the intro on any page.
                if (this.storyteller == 0)
                {
                    promptText = "| NEXT";
                }
                if (java.lang.system.currentTimeMillis() % 1000L > 500L)
                {
                    font.getFont("nsfont").drawstring(g, promptText, (width - font.getFont("nsfont").stringWidth(promptText)) / 2, height - 70);
                }
                return;
            }
            // At most one particle is added per frame until there are 16. Each starts above the
            // screen (y from -height to -1), with fall speed 0.5..2.5 and zoom base 30..129.
            if (this.particles.Count < 16)
            {
                double[] particle = new double[6];
                particle[1] = -height + randNum.nextInt(height);
                particle[0] = randNum.nextInt(width);
                particle[2] = randNum.nextInt(11);
                particle[3] = 30 + randNum.nextInt(100);
                particle[4] = 0.5 + randNum.NextDouble() * 2.0;
                this.particles.Add(particle);
            }
            // Only particles still above the bottom edge go into the new stack, so ones that leave
            // the screen are dropped and replaced over the next frames.
            java.util.Stack survivors = new java.util.Stack();
            foreach (double[] particle in this.particles)
            {
                // The bonus sheet is 12 frames wide and 13 frames high. particle[2] (0..10) picks
                // the row and particle[5] (0..10.75) the column. For example, row 3 and column 5.5
                // give frame 41.
                this.bonusSprite.setFrame((int)particle[2] * 12 + (int)particle[5]);
                this.bonusSprite.setPosition((int)particle[0], (int)particle[1]);
                // Particles grow toward mid-screen. The zoom is particle[3]/300 plus up to 3 for
                // nearness to the vertical center. With height 720: a particle at y=360 with
                // particle[3]=30 gets 0.1 + 3 = 3.1, and one at y=0 gets 0.1 + 1.5 = 1.6.
                this.bonusSprite.setZoom((float)particle[3] / 300f + (height - System.Math.Abs(height / 2 - (float)particle[1])) / height * 3f);
                this.bonusSprite.setAlpha(96);
                // Each frame the particle falls by its speed and its column advances a quarter
                // frame, wrapping after 11 columns.
                particle[1] += particle[4];
                particle[5] += 0.25;
                if (particle[5] >= 11.0)
                {
                    particle[5] = 0.0;
                }
                this.bonusSprite.paint(g);
                if (particle[1] < height)
                {
                    survivors.Add(particle);
                }
            }
            this.particles = survivors;
            if (this.titleImage != null)
            {
                g.drawImage(this.titleImage, (width - this.titleImage.getWidth()) / 2, height - this.titleImage.getHeight() + 40, Graphics.TOP | Graphics.LEFT);
            }
            // While a message box is open, the menu is not drawn. The box is removed once its
            // paint reports it finished.
            if (message != null)
            {
                if (message.paint(g))
                {
                    message = null;
                }
                return;
            }
            // Resets the shared sprite after the particle loop.
            this.bonusSprite.setPosition(300f, height / 2);
            this.bonusSprite.setFrame(0);
            if (menumode != STAGESMENUMODE)
            {
                int itemCount = this.theMenu.Length;
                // muovipos is the current item spacing. It grows by 2 per paint up to one line
                // height, and menuTop keeps the block vertically centered. With height 720, 9
                // items and a 40 px line: muovipos 0 gives 340, and the final spacing gives
                // (720-360)/2-20 = 160.
                int menuTop = (height - itemCount * this.muovipos) / 2 - 20;
                // One line height, 5/4 of the menu font baseline. The alpha below fades items in
                // as muovipos grows toward it.
                int lineHeight = font.getFont("f_menu").getBaselinePosition() * 5 / 4;
                g.setAlpha(this.muovipos / (float)lineHeight);
                for (int item = 0; item < itemCount; item++)
                {
                    if (item == this.menuIdx)
                    {
                        g.setColor(uint.MaxValue);
                        // The highlight bar uses the full line height rather than muovipos, so it
                        // sits at its final row while the text slides in.
                        g.drawImage(this.menubar, 0, menuTop + item * font.getFont("f_menu").getBaselinePosition() * 5 / 4 + 10, Graphics.TOP | Graphics.LEFT);
                        font.getFont("f_menu_selected").drawstring(g, this.theMenu[item], (width - font.getFont("f_menu_selected").stringWidth(this.theMenu[item])) / 2, menuTop + item * this.muovipos);
                    }
                    else
                    {
                        g.setColor(0xFFDDDDDDu);
                        font.getFont("f_menu").drawstring(g, this.theMenu[item], (width - font.getFont("f_menu").stringWidth(this.theMenu[item])) / 2, menuTop + item * this.muovipos);
                    }
                    g.setColor(0xFF000000u);
                }
                if (this.muovipos < lineHeight)
                {
                    this.muovipos += 2;
                }
            }
            else
            {
                // Stage picker. Classic reads record row 0 and any other mode reads row 1; unlock
                // counts come from the mode's own entry. The trial build unlocks only stage 0.
                int unlockedStage;
                int[] records;
                if (this.gamemode == 0)
                {
                    unlockedStage = this.canvas.STunlocked[0];
                    records = this.canvas.STAGERECORD[0];
                }
                else
                {
                    unlockedStage = this.canvas.STunlocked[this.gamemode];
                    records = this.canvas.STAGERECORD[1];
                }
                if (gamecanvas.isTrial)
                {
                    unlockedStage = 0;
                }
                int posX = 300;
                // One row per card from stagesIdx to the last stage, holding x, y, scale, alpha
                // and stage index.
                float[,] cards = new float[this.stages.Length - this.stagesIdx, 5];
                for (int stage = this.stagesIdx; stage < this.stages.Length; stage++)
                {
                    // Cards shrink with distance from the front. Scale is 1, 1/2, 1/3 and so on,
                    // and alpha 255*scale gives 255, 127, 85.
                    float scale = 1f / (stage - this.stagesIdx + 1f);
                    byte alpha = (byte)(255f * scale);
                    // Centres the scaled card vertically.
                    int posY = height / 2 - (int)(this.stages[stage].getHeight() * scale) / 2;
                    cards[stage - this.stagesIdx, 0] = posX;
                    cards[stage - this.stagesIdx, 1] = posY;
                    cards[stage - this.stagesIdx, 2] = scale;
                    cards[stage - this.stagesIdx, 3] = alpha;
                    cards[stage - this.stagesIdx, 4] = stage;
                    // Each next card starts three quarters of the previous scaled width later, so
                    // cards overlap. With 400 px images the x positions are 300, 600, 750.
                    posX += (int)(this.stages[stage].getWidth() * scale) / 4 * 3;
                }
                // The front card is selectable when its index is at most the unlocked stage.
                // userinput reads this flag on FIRE.
                if (this.stagesIdx > unlockedStage)
                {
                    this.isunlocked = false;
                }
                else
                {
                    this.isunlocked = true;
                }
                // Drawn from the farthest card to the front one, so the front card ends up on top.
                // Cards past the unlocked stage get the lock icon.
                for (int row = cards.GetLength(0) - 1; row >= 0; row--)
                {
                    g.drawImage(this.stages[(int)cards[row, 4]], (int)cards[row, 0], (int)cards[row, 1], Graphics.TOP | Graphics.LEFT, Sprite.TRANS_NONE, 0.0f, Vector2.Zero, cards[row, 2], (byte)cards[row, 3]);
                    if (cards[row, 4] > unlockedStage)
                    {
                        g.drawImage(this.locked, (int)cards[row, 0] + 10, (int)cards[row, 1] + 15, Graphics.TOP | Graphics.LEFT, Sprite.TRANS_NONE, 0.0f, Vector2.Zero, cards[row, 2], (byte)cards[row, 3]);
                    }
                }
                string stageTitle = "STAGE " + (this.stagesIdx + 1);
                string stageInfo = "stage record: " + records[this.stagesIdx];
                // Bipolar mode shows percentage stats over levels with points above 0 instead of a
                // stage record. Played is forced to 1 to avoid division by zero, so with nothing
                // played the line reads average 0, best 0, worst 100, all at level 0.
                if (gamemode == 6)
                {
                    int total = 0;
                    int played = 0;
                    int best = 0;
                    int bestLevel = 0;
                    int worst = 100;
                    int worstLevel = 0;
                    for (int level = 0; level < this.canvas.STmodepoints[6].Length; level++)
                    {
                        if (this.canvas.STmodepoints[6][level] > 0)
                        {
                            played++;
                            total += this.canvas.STmodepoints[6][level];
                            if (this.canvas.STmodepoints[6][level] > best)
                            {
                                best = this.canvas.STmodepoints[6][level];
                                bestLevel = level + 1;
                            }
                            if (this.canvas.STmodepoints[6][level] < worst)
                            {
                                worst = this.canvas.STmodepoints[6][level];
                                worstLevel = level + 1;
                            }
                        }
                    }
                    if (played == 0)
                    {
                        played = 1;
                    }
                    int average = total / played;
                    stageInfo = "average: " + average + "%  - best: " + best + "% (lev " + bestLevel + ") - worst: " + worst + "% (lev " + worstLevel + ")";
                }
                g.setColor(uint.MaxValue);
                font.getFont("f_menu").drawstring(g, stageTitle, (Width - font.getFont("f_menu").stringWidth(stageTitle)) / 2, 100);
                font.getFont("nsfont").drawstring(g, stageInfo, (Width - font.getFont("nsfont").stringWidth(stageInfo)) / 2, 150);
                font.getFont("nsfont").drawstring(g, "| select", width - 190, height - 100);
                font.getFont("nsfont").drawstring(g, "~ back", width - 190, height - 70);
            }
            // The help hint is shown when the highlighted item has a non-empty help text.
            if (this.menuIdx < modehelptxt.Length && modehelptxt[this.menuIdx] != "")
            {
                g.setColor(uint.MaxValue);
                font.getFont("nsfont").drawstring(g, "{ help", width - 190, height - 130);
            }
            if (this.showControls)
            {
                // The controls image is loaded on first use and kept.
                if (this.controls == null)
                {
                    this.controls = Image.createImage("controls");
                }
                g.setColor(uint.MaxValue);
                g.drawImage(this.controls, (width - this.controls.getWidth()) / 2, (height - this.controls.getHeight()) / 2, Graphics.TOP | Graphics.LEFT);
                font.getFont("f_menu_selected").drawstring(g, "CONTROLS", (width - font.getFont("f_menu_selected").stringWidth("CONTROLS")) / 2, (height - this.controls.getHeight()) / 2 + 70);
                font.getFont("nsfont").drawstring(g, "~ close", width - 180, height - 70);
            }
            if (this.showGMG)
            {
                g.setColor(uint.MaxValue);
                g.drawImage(this.getmoregames, 0, 0, Graphics.TOP | Graphics.LEFT);
                font.getFont("nsfont").drawstring(g, "~ close", 80, height - 70);
            }
            // Settings 6..9 produce a suffix; any other value leaves it empty.
            string fxText = "";
            if (this.canvas.bloomSettingsIndex == 6)
            {
                fxText = " (Visual Fx: NORMAL)";
            }
            else if (this.canvas.bloomSettingsIndex == 7)
            {
                fxText = " (Visual Fx: LOW)";
            }
            else if (this.canvas.bloomSettingsIndex == 8)
            {
                fxText = " (Visual Fx: HIGH)";
            }
            else if (this.canvas.bloomSettingsIndex == 9)
            {
                fxText = " (Visual Fx: PSYCHEDELIC)";

            }
            Rectangle titleSafeArea = this.canvas.GraphicsDevice.Viewport.TitleSafeArea;
            g.setColor(uint.MaxValue);
            // Placed at half the title-safe top offset and drawn at 0.6 scale.
            font.getFont("nsfont").drawstring(g, "v. 1.25 - " + fxText, 10, titleSafeArea.Y / 2, new Vector2(0.6f, 0.6f));
            g.setClip(0, 0, width, height);
        }

        /// <summary>
        /// Hides the menu before starting, so paint draws nothing until init is called again.
        /// </summary>
        private void newGame(int mode, int lev, bool load)
        {
            this.hide = true;
            this.canvas.startNewGame(mode, lev, load);
        }

        /// <summary>
        /// Handles one key event. gac is compared with single actions, while menu moves and FIRE
        /// selection read player 0's pressed-state bits. Input is ignored during the splash and,
        /// before the first FIRE, only FIRE counts.
        /// </summary>
        public void userinput(int code, int gac)
        {
            if (this.startupTime != -1L)
            {
                return;
            }
            if (!this.firstKeyPressed)
            {
                if (gac == GameCanvas.FIRE)
                {
                    this.firstKeyPressed = true;
                }
                return;
            }
            // FIRE advances the intro. The press that takes storyteller from 4 to 5 returns, so it
            // does not also pick a menu item. Presses from 5 on fall through to the menu.
            if (gac == GameCanvas.FIRE)
            {
                this.storyteller++;
                if (this.storyteller < 6)
                {
                    return;
                }
            }
            // B skips the rest of the intro in one press by jumping straight to 6.
            if (gac == GameCanvas.KEY_B)
            {
                this.storyteller = 6;
            }
            if (this.storyteller < 5)
            {
                return;
            }
            if (message != null)
            {
                message.userinput(code);
                return;
            }
            // Count is taken before FIRE handling may switch menus, so the up/down bound below
            // uses the old menu's length.
            int itemCount = this.theMenu.Length;
            // In the full build the last main-menu item becomes Get More Games. Its selection
            // handling is at item 8 below.
            if (this.menumode == MAINMENUMODE && !gamecanvas.isTrial )
            {
                this.theMenu[8] = "Get More Games";
            }
            // B closes the controls and Get More Games overlays. Only in the stage picker does it
            // also return to the main menu.
            if (gac == GameCanvas.KEY_B)
            {
                gs.playSoundFX(1);
                this.showControls = false;
                this.showGMG = false;
                if (this.menumode == STAGESMENUMODE)
                {
                    this.init(MAINMENUMODE, this.menumode);
                }
            }
            // While an overlay is open, selection and navigation are blocked; only B, handled
            // above, closes it.
            if (this.showControls || this.showGMG)
            {
                return;
            }
            if ((Players.P[0].inputStatus.keyState & GameCanvas.FIRE_PRESSED) != 0)
            {
                gs.playSoundFX(1);
                switch (this.menumode)
                {
                    case MAINMENUMODE:
                        if (this.menuIdx == 0)
                        {
                            this.newGame(0, 0, false);
                        }
                        if (this.menuIdx == 1)
                        {
                            this.init(SINGLEMENUMODE, this.menumode);
                        }
                        // Multiplayer needs pad 1 connected. Otherwise a message box is shown
                        // instead of the menu.
                        if (this.menuIdx == 2)
                        {
                            if (this.canvas.isPADconnected(1))
                            {
                                this.gamemode = 1;
                                this.init(MULTIMENUMODE, this.menumode);
                            }
                            else if (message == null)
                            {
                                int boxHeight = height / 4;
                                message = new messagebox("You need two or more controllers to play with the multiplayer modes...#Please connect another controller and press | on the second controller to join, then retry.", width / 4, height / 6, width / 2, boxHeight * 2, 4, 6, font.getFont("nsfont"), mbstyle);
                            }
                        }
                        if (this.menuIdx == 3)
                        {
                            this.init(OPTIONMENUMODE, this.menumode);
                        }
                        if (this.menuIdx == 4)
                        {
                            this.canvas.quitGame();
                        }
                        // Credits and the other boxes open only when no box is already open, so a
                        // second FIRE does not replace it.
                        if (this.menuIdx == 5 && message == null)
                        {
                            int boxHeight = height / 3 * 2;
                            message = new messagebox(theCredits[0], (width - 850) / 2, (height - boxHeight) / 2, 850, boxHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                        }
                        if (this.menuIdx == 6)
                        {
                            this.showControls = true;
                        }
                        // Builds one scrolling text from the record tables: rows 0 and 1 as
                        // scores, rows 2 and 3 with a percent sign, row 4 in rows, then the
                        // bipolar average over levels with points above 0.
                        if (this.menuIdx == 7 && message == null)
                        {
                            int boxHeight = height / 5 * 4;
                            int boxWidth = width / 2;
                            string hallOfFame = "^:^a:HALL ^a:OF ^a:FAME#";
                            hallOfFame += "#^:^c:CLASSIC ^c:MODE#";
                            for (int level = 0; level < this.canvas.STAGERECORD[0].Length; level++)
                            {
                                hallOfFame += "Stage " + (level + 1) + ": " + this.canvas.STAGERECORD[0][level] + "#";
                            }
                            hallOfFame += "#^:^c:CLASSIC ^c:CoOp ^c:MODE#";
                            for (int level = 0; level < this.canvas.STAGERECORD[1].Length; level++)
                            {
                                hallOfFame += "Stage " + (level + 1) + ": " + this.canvas.STAGERECORD[1][level] + "#";
                            }
                            hallOfFame += "#^:^c:ZEN ^c:MODE#";
                            for (int level = 0; level < this.canvas.STAGERECORD[2].Length; level++)
                            {
                                hallOfFame += "Stage " + (level + 1) + ": " + this.canvas.STAGERECORD[2][level] + "%#";
                            }
                            hallOfFame += "#^:^c:ZEN ^c:CoOp ^c:MODE#";
                            for (int level = 0; level < this.canvas.STAGERECORD[3].Length; level++)
                            {
                                hallOfFame += "Stage " + (level + 1) + ": " + this.canvas.STAGERECORD[3][level] + "%#";
                            }
                            hallOfFame += "#^:^c:4EVER ^c:MODE#";
                            for (int level = 0; level < this.canvas.STAGERECORD[4].Length; level++)
                            {
                                hallOfFame += "Stage " + (level + 1) + ": " + this.canvas.STAGERECORD[4][level] + " rows#";
                            }
                            hallOfFame += "#^:^c:BIPOLAR ^c:MODE#";
                            int pointsSum = 0;
                            int levelsPlayed = 0;
                            for (int level = 0; level < this.canvas.STmodepoints[6].Length; level++)
                            {
                                if (this.canvas.STmodepoints[6][level] > 0)
                                {
                                    levelsPlayed++;
                                    pointsSum += this.canvas.STmodepoints[6][level];
                                }
                            }
                            // Guard against division by zero: with no bipolar levels played, the
                            // line reads 1 level and 0%.
                            if (levelsPlayed == 0)
                            {
                                levelsPlayed = 1;
                            }
                            hallOfFame += "Average Bipolarity# ^b:" + levelsPlayed + " level(s) played: ^a:" + pointsSum / levelsPlayed + "%#";
                            message = new messagebox(hallOfFame, width / 4, height / 10, boxWidth, boxHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                        }
                        // In the full build this opens the Get More Games overlay. In the trial it
                        // opens the marketplace when buying is allowed and the guide is not
                        // already visible; otherwise it shows a profile message.
                        if (this.menuIdx == 8)
                        {
                            if (this.menumode == MAINMENUMODE && !gamecanvas.isTrial)
                            {
                                this.showGMG = true;
                                return;
                            }
                            if ( this.canvas.canBuy && gamecanvas.isTrial )
                            {
                                if (!Guide.IsVisible)
                                {
                                    Guide.ShowMarketplace(GameCanvas.P[0]);
                                }
                            }
                            else if (message == null)
                            {
                                int boxHeight = height / 4;
                                message = new messagebox("You need an enabled profile to buy...#Please log-in with another profile and retry.", width / 4, height / 4, width / 2, boxHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                            }
                        }
                        break;
                    case PAUSEMENUMODE:
                        if (this.menuIdx == 0)
                        {
                            this.hide = true;
                            this.canvas.pause(false);
                        }
                        if (this.menuIdx == 1)
                        {
                            this.init(OPTIONMENUMODE, this.menumode);
                        }
                        if (this.menuIdx == 2)
                        {
                            this.canvas.exitGame();
                        }
                        // Skip Level starts a new game in the canvas's current mode at its current
                        // level value.
                        if (this.menuIdx == 3)
                        {
                            this.newGame(this.canvas.GameMode, this.canvas.thelevel, false);
                        }
                        break;
                    case SINGLEMENUMODE:
                        // Classic and Bipolar go through the stage picker with their mode stored;
                        // Zen (2) and 4ever (4) start at level 0 directly.
                        if (this.menuIdx == 0)
                        {
                            this.gamemode = 0;
                            this.init(STAGESMENUMODE, this.menumode);
                        }
                        if (this.menuIdx == 1)
                        {
                            this.newGame(2, 0, false);
                        }
                        if (this.menuIdx == 2)
                        {
                            this.newGame(4, 0, false);
                        }
                        if (this.menuIdx == 3)
                        {
                            this.gamemode = 6;
                            this.init(STAGESMENUMODE, this.menumode);
                        }
                        if (this.menuIdx == 4)
                        {
                            // Back reopens the stored mode with NULLMENU as that menu's return
                            // target.
                            this.init(this.comingfrom, NULLMENU);
                        }
                        break;
                    case MULTIMENUMODE:
                        if (this.menuIdx == 0)
                        {
                            this.gamemode = 1;
                            this.init(STAGESMENUMODE, this.menumode);
                        }
                        if (this.menuIdx == 1)
                        {
                            this.newGame(3, 0, false);
                        }
                        if (this.menuIdx == 2)
                        {
                            this.init(this.comingfrom, NULLMENU);
                        }
                        break;
                    case OPTIONMENUMODE:
                        if (this.menuIdx == 0)
                        {
                            this.init(this.comingfrom, NULLMENU);
                        }
                        if (this.menuIdx == 1)
                        {
                            // Cycles the visual setting through 6, 7, 8, 9 and back to 6, then
                            // rewrites the label.
                            this.canvas.bloomSettingsIndex++;
                            if (this.canvas.bloomSettingsIndex > 9)
                            {
                                this.canvas.bloomSettingsIndex = 6;
                            }
                            if (this.canvas.bloomSettingsIndex == 6)
                            {
                                optionsMenu[1] = "Visual Fx: NORMAL";
                            }
                            else if (this.canvas.bloomSettingsIndex == 7)
                            {
                                optionsMenu[1] = "Visual Fx: LOW";
                            }
                            else if (this.canvas.bloomSettingsIndex == 8)
                            {
                                optionsMenu[1] = "Visual Fx: HIGH";
                            }
                            else if (this.canvas.bloomSettingsIndex == 9)
                            {
                                optionsMenu[1] = "Visual Fx: PSYCHEDELIC";
                            }
                        }
                        if (this.menuIdx == 2)
                        {
                            // Flips music and sound states together and relabels: ON only when
                            // both end up on.
                            gamesounds.managesounds(!gamesounds.MUSICSTATE, !gamesounds.SOUNDSTATE);
                            if (gamesounds.MUSICSTATE && gamesounds.SOUNDSTATE)
                            {
                                optionsMenu[2] = tSound + " ON";
                            }
                            else
                            {
                                optionsMenu[2] = tSound + " OFF";
                            }
                        }
                        if (this.menuIdx == 3)
                        {
                            this.canvas.enableBack = !this.canvas.enableBack;
                            if (this.canvas.enableBack)
                            {
                                optionsMenu[3] = tBack + "ON";
                            }
                            else
                            {
                                optionsMenu[3] = tBack + "OFF";
                            }
                        }
                        if (this.menuIdx == 4)
                        {
                            this.canvas.popcapeffectEnabled = !this.canvas.popcapeffectEnabled;
                            if (this.canvas.popcapeffectEnabled)
                            {
                                optionsMenu[4] = "Last brick Fx: ON";
                            }
                            else
                            {
                                optionsMenu[4] = "Last brick Fx: OFF";
                            }
                        }
                        break;
                    case STAGESMENUMODE:
                        // An unlocked card starts its mode at the stage's first level, five levels
                        // per stage; stage 3 starts at level 10. A locked card gives a trial or a
                        // progress message.
                        if (this.isunlocked)
                        {
                            this.newGame(this.gamemode, this.stagesIdx * 5, false);
                        }
                        else if (message == null)
                        {
                            int boxHeight = height / 4;
                            if (gamecanvas.isTrial)
                            {
                                message = new messagebox("LOCKED, please buy the complete version to unlock this stage, it's only 200Mp", width / 4, height / 4, width / 2, boxHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                            }
                            else
                            {
                                message = new messagebox("LOCKED, unlock this by completing previous stage.", width / 4, height / 4, width / 2, boxHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                            }
                        }
                        break;
                }
            }
            // X opens the highlighted item's help text in a box one third of the screen high, if
            // no box is open.
            if (gac == GameCanvas.KEY_X && modehelptxt[this.menuIdx] != "")
            {
                gs.playSoundFX(1);
                int helpHeight = height / 3;
                if (message == null)
                {
                    message = new messagebox(modehelptxt[this.menuIdx], width / 4, height / 4, width / 2, helpHeight, 4, 6, font.getFont("nsfont"), mbstyle);
                }
            }
            // Up has priority over down, and each move stays within 0..itemCount-1.
            if ((Players.P[0].inputStatus.keyState & GameCanvas.UP_PRESSED) != 0 && this.menuIdx - 1 >= 0)
            {
                gs.playSoundFX(0);
                this.menuIdx--;
            }
            else if ((Players.P[0].inputStatus.keyState & GameCanvas.DOWN_PRESSED) != 0 && this.menuIdx + 1 < itemCount)
            {
                gs.playSoundFX(0);
                this.menuIdx++;
            }
            // Left and right change the front stage in every mode, bounded to 0..9. In non-stage
            // modes init resets it anyway.
            if ((Players.P[0].inputStatus.keyState & GameCanvas.RIGHT_PRESSED) != 0)
            {
                gs.playSoundFX(0);
                this.stagesIdx++;
                if (this.stagesIdx >= this.stages.Length - 1)
                {
                    this.stagesIdx = this.stages.Length - 1;
                    return;
                }
            }
            else if ((Players.P[0].inputStatus.keyState & GameCanvas.LEFT_PRESSED) != 0)
            {
                gs.playSoundFX(0);
                this.stagesIdx--;
                if (this.stagesIdx < 0)
                {
                    this.stagesIdx = 0;
                }
            }
        }
    }
}
