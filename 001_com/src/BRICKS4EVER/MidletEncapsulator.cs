using System;
using System.Collections;
using javax.microedition.lcdui;
using javax.microedition.midlet;
using javax.microedition.media;

using javax.microedition.lcdui.game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Sasquatch.fx;
using Sasquatch.helpers;
using System.Collections.Generic;
using com.RP.custom.media;

namespace BRICKS4EVER
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class MidletEncapsulator : Game
    {
         

        AudioEngine engine;
        SoundBank soundBank;
        WaveBank waveBank;

        SpriteBatch spriteBatch;

        gamecanvas thegame;
        BloomComponent bloom;

        SpriteFont myFont1;
        SpriteFont myFont2;
        SpriteFont myFont3;
        SpriteFont myFont4;
        SpriteFont myFont5;
        SpriteFont myFont6;

        SpriteFont loadingFont;

        ArrayList textures;
        float fps = 0;
        int intFPS = 0;
        float deltaFPSTime = 0;

        BuyMe buy;
        Texture2D buytexture;

        public MidletEncapsulator()
        {
            IsFixedTimeStep = true;
            Content.RootDirectory = "Content";

            // The gamer services component must be registered before Guide and SignedInGamers are
            // used in Update.
            Components.Add(new GamerServicesComponent(this));
            // thegame must exist before the bloom setup below, because its bloomSettingsIndex
            // picks the preset.
            myInitLogic();
            bloom = new BloomComponent(this);
            bloom.Enabled = true;
            bloom.Settings = BloomSettings.PresetSettings[thegame.bloomSettingsIndex];

            Components.Add(bloom);

            
  
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {          

            Window.Title = "bricks4ever";
            base.Initialize();

            // The audio engine and banks are created after base.Initialize, so PlayerX gets its
            // sound bank only here; nothing may play before this point.
            engine = new AudioEngine(@"Content\Audio\b4e.xgs");
            soundBank = new SoundBank(this.engine, @"Content\Audio\Sound Bank.xsb");
            waveBank = new WaveBank(this.engine, @"Content\Audio\Wave Bank.xwb");

            PlayerX.setPlayer(this.soundBank, this.engine);
        }
         

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            Dictionary<string, font> fonts = new Dictionary<string, font>();
            fonts.Add("f_menu", new font(Content.Load<SpriteFont>("fonts/f_menu")));
            fonts.Add("f_menu_selected", new font(Content.Load<SpriteFont>("fonts/f_menu_selected")));
            fonts.Add("nsfont", new font(Content.Load<SpriteFont>("fonts/nsfont")));
            // Fonts are published through a static so the ported lcdui code can look them up by
            // name.
            javax.microedition.lcdui.font.FONT = fonts;
     

            //textures in map
            buytexture = Content.Load<Texture2D>("buyme");
            // buy is created in the constructor, so it exists before LoadContent runs.
            buy.addProposal(buytexture,1);

            textures = new ArrayList();  
            textures.Add(new object[] {"logo",Content.Load<Texture2D>("logo") }
            );
            
            
            javax.microedition.lcdui.Image.setContents(textures);
            base.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The step is recomputed every frame from GameConstants.FPS; for example, 50 FPS gives
            // a 20 ms step.
            TargetElapsedTime  = TimeSpan.FromMilliseconds((1000.0 / GameConstants.FPS));

            
            // The bloom preset is reapplied every frame so changes to bloomSettingsIndex take
            // effect live.
            bloom.Settings = BloomSettings.PresetSettings[thegame.bloomSettingsIndex];
            gamecanvas.isTrial = Guide.IsTrialMode;
            // canBuy is reset each frame and set again only when the controlling player, P[0], is
            // found signed in, on Live, not a guest, and allowed to purchase.
            thegame.canBuy = false;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (javax.microedition.lcdui.game.GameCanvas.P != null)
                   if (javax.microedition.lcdui.game.GameCanvas.P.Count > 0)
                       if (gamer.PlayerIndex == javax.microedition.lcdui.game.GameCanvas.P[0])
                       {
                           if (gamer.IsSignedInToLive && gamer.IsGuest==false
                               && gamer.Privileges.AllowPurchaseContent)
                               thegame.canBuy = true;
                           else thegame.canBuy = false;
                       }
            }

            // If the controlling pad is unplugged, the game pauses; it is never unpaused from
            // here.
            if (javax.microedition.lcdui.game.GameCanvas.P != null)
                if (javax.microedition.lcdui.game.GameCanvas.P.Count > 0)
                {
                    if (!GamePad.GetState(javax.microedition.lcdui.game.GameCanvas.P[0]).IsConnected)thegame.pause(true);
                }

            // The XACT engine needs Update called once per frame to keep cues running.
            engine.Update();
            
          
            base.Update(gameTime);
        }

        private void myInitLogic()
        {
            thegame = new gamecanvas(this);
            buy = new BuyMe(this);
            buy.Enabled = false;
            Components.Add(thegame);
            Components.Add(buy);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {


            base.Draw(gameTime);

        }

        protected override void OnExiting(object sender, EventArgs args)
        {
        }

    


        private void makeChoice(IAsyncResult result)
        {
            // The result is null when the message box is dismissed without a choice, and that
            // matches no case.
            int? returnValue = Guide.EndShowMessageBox(result);

            switch (returnValue)
            {
                case 0:

                    break;
                case 1:

                    break;
                case 2:

                    break;
            }
        }
    }
}
