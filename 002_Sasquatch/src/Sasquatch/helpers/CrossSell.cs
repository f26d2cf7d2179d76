/*
 * Shows one randomly chosen full-screen image with an exit image at (1060, 630). B on any of four
 * gamepads exits the game, and so does an update with no images. Each addProposal stores a
 * cumulative weight start and picks again, so the choice is weighted by the weights added so far.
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
    public class CrossSell : DrawableGameComponent
    {

        Texture2D exit;
        List<Texture2D> proposal;
        List<int> weightStarts;
        SpriteBatch spriteBatch;

        int totalweight;

        int selected;
        
        public CrossSell(Game game) : base(game)
        {
        }

        
        public override void Initialize()
        {
            this.proposal = new List<Texture2D>();
            // Created here, so addProposal must follow Initialize.
            this.weightStarts = new List<int>();

            this.selected = 0;
            this.totalweight = 0;

            base.Initialize();

            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            this.exit = Game.Content.Load<Texture2D>("crossSell/EXIT");
        }

        public void addProposal(Texture2D prop, int weight)
        {
            this.proposal.Add(prop);

            // Stores the running total before this weight: weights 3 and 1 give starts 0 and 3 and
            // a total of 4.
            this.weightStarts.Add(totalweight);
            this.totalweight += weight;

            pickProposal();
        }


        private void pickProposal()
        {
            Random RAN = new Random();
            // R runs from 0 to total-1, and the downward scan takes the highest start not above R.
            // With starts 0 and 3 and a total of 4, R values 0 to 2 pick index 0 and R 3 picks
            // index 1. An entry with weight 0 shares its start with the next entry, which the scan
            // reaches first, so it is never chosen.
            int R = RAN.Next(this.totalweight);
            for(int i=this.weightStarts.Count-1;i>=0;i--)
            {
                if(this.weightStarts[i]<=R)
                {
                    this.selected = i;
                    return;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            if(this.proposal==null || this.proposal.Count==0)
            {
                // Exit is only requested; the pad loop and base.Update still run this frame.
                this.Game.Exit();
            }

            for (int i = 0; i < 4; i++)
            {

                GamePadState gs = GamePad.GetState((PlayerIndex)i);

                if (gs.IsButtonDown(Buttons.B))
                {
                    this.Game.Exit();
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime time)
        {
            if (!Enabled)
                return;

            if (proposal.Count > selected && proposal[selected] != null)
            {
                this.spriteBatch.Begin();
                this.spriteBatch.Draw(proposal[selected], Vector2.Zero, Color.White);
                this.spriteBatch.Draw(exit, new Vector2(1060, 630), Color.White);
                this.spriteBatch.End();
            }
          
        }
    }
}
