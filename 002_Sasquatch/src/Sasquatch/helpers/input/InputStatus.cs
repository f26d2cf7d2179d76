using Microsoft.Xna.Framework;

namespace Sasquatch.helpers.input
{
    /// <summary>
    /// One player's input as GameCanvas.keyPoll leaves it: the pressed and released key masks, the
    /// last key code, the pad it was read from and its sticks and triggers.
    /// </summary>
    public class InputStatus
    {
        public int keyState;
        public int keyReleaseState;
        public int kCode;
        public GamePads.Pad gamepad;

        public int STICK_LEFT_V_value;
        public int STICK_LEFT_H_value;
        public int STICK_RIGHT_V_value;
        public int STICK_RIGHT_H_value;

        public float P1_ANGLE;
        public Vector2 P1_LSTICK;
        public Vector2 P1_RSTICK;
        public bool P1_LT;
        public bool P1_RT;
    }
}
