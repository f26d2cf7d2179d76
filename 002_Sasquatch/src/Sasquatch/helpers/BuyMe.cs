/*
 * Shows one full-screen image at a time, centred on a 1280x720 screen, and reacts to gamepad
 * buttons by the mode stored with that image. addProposal adds an image and its mode as a pair,
 * after Initialize has created the lists. The static select chooses the pair and restarts a shared
 * update counter, so input is ignored for the first nine enabled updates after a choice. In buy
 * mode B exits the game and X disables the component and tries to open the marketplace. In
 * try-or-quit mode B exits and A only disables the component.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers
{
    public class BuyMe : DrawableGameComponent
    {
        /// <summary>
        /// Mode values stored next to each image in mode; Update switches on the one at selected.
        /// </summary>
        public const int MODE_TRYORQUIT = 0;
        public const int MODE_BUY = 1;

        List<Texture2D> proposal;
        List<int> mode;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Both are static, so select needs no instance, and every BuyMe shares the same choice and
        /// counter.
        /// </summary>
        static int selected;
        static long counter;
        
        public BuyMe(Game game) : base(game)
        {

        }

        
        public override void Initialize()
        {
            // The lists exist only from here on, so addProposal before Initialize throws a
            // NullReferenceException.
            this.proposal = new List<Texture2D>();
            this.mode = new List<int>();

            selected = 0;

            base.Initialize();

            this.spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// proposal and mode stay index-aligned; a selected index at or past their count makes
        /// Update's mode[selected] throw, while Draw just shows nothing.
        /// </summary>
        public void addProposal(Texture2D prop, int Mode)
        {
            this.proposal.Add(prop);
            this.mode.Add(Mode);
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled == false)
                return;
            if(this.proposal==null || this.proposal.Count==0)
            {
                return;
            }

            // Counts only updates that get this far; after select sets it to 0, updates 1 to 9
            // return here and the tenth reads the pads.
            counter++;
            if (counter < 10) //verstecke wahrscheinliche buttonsequenz
                return;

            // All four gamepads are polled, so a button on any of them acts.
            for (int i = 0; i < 4; i++)
            {

                GamePadState gs = GamePad.GetState((PlayerIndex)i);

                switch(this.mode[selected])
                {
                    case MODE_BUY:
                        if (gs.IsButtonDown(Buttons.B))
                        {
                            this.Enabled = false;
                            this.Game.Exit();
                        }
                        if (gs.IsButtonDown(Buttons.X))
                        {

                            try
                            {
                                // The component is disabled before the lookup, so it stays off
                                // even when no matching gamer is found or the marketplace isn't
                                // shown.
                                this.Enabled = false;
                                foreach (SignedInGamer p in Gamer.SignedInGamers)
                                {
                                    if (p.PlayerIndex == input.Players.P[0].playerStatus.playerIndex)
                                    {
                                        if (p.IsSignedInToLive == true && p.IsGuest==false && p.Privileges.AllowPurchaseContent==true) //Privileges man muss einen richtigen Playerindex angeben
                                        {
                                            Guide.ShowMarketplace(p.PlayerIndex);
                                        }
                                        break;
                                    }
                                }
                                // Leaves the switch once the gamer loop ends; the break inside the
                                // loop only ends the foreach.
                                break;
                            }
                            catch (Exception)
                            {
                                // An exception from the gamer lookup or the marketplace call is
                                // swallowed, and the switch is left.
                                break;
                            }

                        }
                        break;
                    case MODE_TRYORQUIT:
                        if (gs.IsButtonDown(Buttons.B))
                        {
                            this.Enabled = false;
                            this.Game.Exit();
                        }
                        if (gs.IsButtonDown(Buttons.A))
                        {
                            //beende
                            this.Enabled = false;
                        }
                        break;
                }
            }
          
            base.Update(gameTime);
        }

        public static void select(int i)
        {
            selected = i;
            counter = 0;
        }

        public override void Draw(GameTime time)
        {
            if (!Enabled)
                return;

            if (proposal.Count > selected && proposal[selected] != null)
            {
                this.spriteBatch.Begin();
                // Integer centring: an 800x400 image is drawn at (240, 160).
                Vector2 pos = new Vector2((1280 - proposal[selected].Width) / 2, (720 - proposal[selected].Height)/2);
                this.spriteBatch.Draw(proposal[selected], pos, Color.White);
                this.spriteBatch.End();
            }
          
        }
    }
}
