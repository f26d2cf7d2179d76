/*
 * Holds per-player connection and sign-in flags as plain fields, plus two properties that look up
 * the signed-in gamer for playerIndex on every read, so gamer details are never cached in the
 * struct.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Sasquatch.helpers.input
{
    public struct PlayerStatus
    {
        /// <summary>Condition: GamePad.GetState(playerIndex()).IsConnected</summary>
        public bool isPadConnected;
        /// <summary>Condition: SignedInGamer != null</summary>
        public bool isProfileSigned;
        /// <summary>Condition: NetworkSession.InSession()</summary>
        public bool isNetwork;
        /// <summary>Condition: GamerProfile.GetProfile().IsLiveEnabled()</summary>
        public bool isLiveEnabled;
        /// <summary>
        /// Index of the player this status belongs to.
        /// </summary>
        public PlayerIndex playerIndex;

        public string gamerTag
        {
            get
            {
                // Indexes Gamer.SignedInGamers by playerIndex; a default-constructed struct has
                // PlayerIndex.One, so an unset index reads the first player's slot.
                if (Gamer.SignedInGamers[playerIndex] != null)
                    return Gamer.SignedInGamers[playerIndex].Gamertag;
                // Shown as the display name whenever no profile is signed in at this index.
                return "Guest";
            }
        }

        public Gamer gamer
        {
            get
            {
                if (Gamer.SignedInGamers[playerIndex] != null)
                    return Gamer.SignedInGamers[playerIndex];
                return null;
            }
        }
    }
}
