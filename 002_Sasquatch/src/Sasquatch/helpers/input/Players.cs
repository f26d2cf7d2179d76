using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers.input
{
    /// <summary>
    /// Player input will be stored in PLAYERS. Status of both the input and
    /// player must be stored as they can't be derived with each other.
    /// </summary>
    public class PLAYER
    {
        public InputStatus inputStatus;
        public PlayerStatus playerStatus;

        /// <summary>
        /// The argument is ignored. Both statuses start at their defaults, so
        /// playerStatus.playerIndex is PlayerIndex.One until it is set.
        /// </summary>
        public PLAYER(int i)
        {
            inputStatus = new InputStatus();
            playerStatus = new PlayerStatus();
        }
    }

    /// <summary>
    /// Player input will be stored in PLAYERS. Status of both the input and
    /// player must be stored as they can't be derived with each other.
    /// </summary>
    public static class Players
    {
        /// <summary>
        /// Four slots, 0 to 3, one per controller. The numbers passed to the constructors are not
        /// stored anywhere.
        /// </summary>
        public static PLAYER[] P = { new PLAYER(1), new PLAYER(2), new PLAYER(3), new PLAYER(4) };
    }
}
