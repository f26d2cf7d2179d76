/*
 * Turns raw pad and keyboard readings into per-frame edge statuses for the four pads.
 * GamePads.Update polls each PlayerIndex and passes the state to that Pad's Update, and only pad
 * One also gets the keyboard map. Each Pad keeps its previous frame's button, stick and trigger
 * flags, so Update must run exactly once per frame for an edge to last a single frame. Sticks and
 * triggers are first cut to on or off by a threshold, then run through the same edge test as
 * buttons.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers.input
{
    /// <summary>
    /// The four pads, indexed by PlayerIndex. Update reads them once a frame and compares each
    /// with the frame before: a status is -1 on the frame a button (or its keyboard key, for pad
    /// One) goes down, 1 on the frame it comes up, 0 otherwise.
    /// </summary>
    public class GamePads
    {
        /// <summary>
        /// A stick counts as pushed beyond this deflection.
        /// </summary>
        const float STICKDEADZONE = 0.25f;
        /// <summary>
        /// A trigger counts as down above half its travel; only its press edge is reported, never
        /// its release.
        /// </summary>
        const float TRIGGERDOWN = 0.5f;

        public class Pad
        {
            public GamePadState State;
            GamePadState last;
            /// <summary>
            /// Current and previous pressed flags, indexed by the GamePadKeys value; the size 9
            /// matches that enum's nine members.
            /// </summary>
            bool[] keys = new bool[9];
            bool[] lastKeys = new bool[9];
            bool lastLeftStick, lastRightStick, lastLT, lastRT;

            public int kbAstatus, kbBstatus, kbXstatus, kbYstatus, kbStartstatus;
            public int kbUpstatus, kbDownstatus, kbLeftstatus, kbRightstatus;
            public int LeftStickStatus, RightStickStatus;
            public bool APressed, StartPressed;
            public bool LeftTriggerPressed, RightTriggerPressed;
            public float ThumbStickLeftX, ThumbStickLeftY, ThumbStickRightX, ThumbStickRightY;
            public Vector2 LSTICK, RSTICK;
            /// <summary>
            /// Direction of the right stick in radians, 0 pointing right, counterclockwise.
            /// </summary>
            public double RIGHTANGLE;

            internal void Update(GamePadState state, KeyboardState keyboard, Keymap keymap)
            {
                last = State;
                State = state;
                // The copy must come before keys is refreshed so status compares this frame with
                // the one before; copying afterwards would make every edge 0.
                Array.Copy(keys, lastKeys, keys.Length);
                keys[(int)GamePadKeys.A] = state.Buttons.A == ButtonState.Pressed;
                keys[(int)GamePadKeys.B] = state.Buttons.B == ButtonState.Pressed;
                keys[(int)GamePadKeys.X] = state.Buttons.X == ButtonState.Pressed;
                keys[(int)GamePadKeys.Y] = state.Buttons.Y == ButtonState.Pressed;
                keys[(int)GamePadKeys.Start] = state.Buttons.Start == ButtonState.Pressed;
                keys[(int)GamePadKeys.Up] = state.DPad.Up == ButtonState.Pressed;
                keys[(int)GamePadKeys.Down] = state.DPad.Down == ButtonState.Pressed;
                keys[(int)GamePadKeys.Left] = state.DPad.Left == ButtonState.Pressed;
                keys[(int)GamePadKeys.Right] = state.DPad.Right == ButtonState.Pressed;
                // Keyboard keys are ORed into the pad buttons, so a button is down while either
                // source holds it; releasing one while the other stays held gives no edge.
                if (keymap != null)
                    for (int i = 0; i < keys.Length; i++)
                        keys[i] |= keyboard.IsKeyDown(keymap.Get((GamePadKeys)i));

                kbAstatus = status(GamePadKeys.A);
                kbBstatus = status(GamePadKeys.B);
                kbXstatus = status(GamePadKeys.X);
                kbYstatus = status(GamePadKeys.Y);
                kbStartstatus = status(GamePadKeys.Start);
                kbUpstatus = status(GamePadKeys.Up);
                kbDownstatus = status(GamePadKeys.Down);
                kbLeftstatus = status(GamePadKeys.Left);
                kbRightstatus = status(GamePadKeys.Right);
                // True only on the press frame: Space goes down on frame 1 and is still held on
                // frame 2, so APressed is true and then false.
                APressed = kbAstatus == -1;
                StartPressed = kbStartstatus == -1;

                LSTICK = state.ThumbSticks.Left;
                RSTICK = state.ThumbSticks.Right;
                ThumbStickLeftX = LSTICK.X;
                ThumbStickLeftY = LSTICK.Y;
                ThumbStickRightX = RSTICK.X;
                ThumbStickRightY = RSTICK.Y;
                // Atan2(y, x) lies between -π and π; a centred stick (0, 0) gives 0, the same as
                // pushing fully right.
                RIGHTANGLE = Math.Atan2(RSTICK.Y, RSTICK.X);

                // The test uses the vector length, so a diagonal (0.2, 0.2) has length about 0.28
                // and counts as pushed even though neither axis reaches 0.25.
                bool leftStick = LSTICK.Length() > STICKDEADZONE;
                bool rightStick = RSTICK.Length() > STICKDEADZONE;
                LeftStickStatus = change(lastLeftStick, leftStick);
                RightStickStatus = change(lastRightStick, rightStick);
                lastLeftStick = leftStick;
                lastRightStick = rightStick;

                bool lt = state.Triggers.Left > TRIGGERDOWN;
                bool rt = state.Triggers.Right > TRIGGERDOWN;
                // True only on the frame the trigger first passes 0.5; holding it gives false from
                // the next frame on.
                LeftTriggerPressed = lt && !lastLT;
                RightTriggerPressed = rt && !lastRT;
                lastLT = lt;
                lastRT = rt;
            }

            int status(GamePadKeys k)
            {
                return change(lastKeys[(int)k], keys[(int)k]);
            }

            /// <summary>
            /// Edge test shared by buttons and sticks: false to true gives -1, true to false gives
            /// 1, and no change gives 0.
            /// </summary>
            static int change(bool before, bool now)
            {
                if (now && !before)
                    return -1;
                if (before && !now)
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// Index i holds PlayerIndex i; both the indexer and Update rely on this order.
        /// </summary>
        Pad[] pads = { new Pad(), new Pad(), new Pad(), new Pad() };
        Keymap keymap;

        public GamePads()
        {
            // The keyboard plays pad One.
            keymap = new Keymap();
            // Pad.Update looks up all nine GamePadKeys values through the keymap, so each one is
            // mapped here.
            keymap.Add(GamePadKeys.A, Keys.Space);
            keymap.Add(GamePadKeys.B, Keys.Back);
            keymap.Add(GamePadKeys.X, Keys.X);
            keymap.Add(GamePadKeys.Y, Keys.Y);
            keymap.Add(GamePadKeys.Start, Keys.Enter);
            keymap.Add(GamePadKeys.Up, Keys.Up);
            keymap.Add(GamePadKeys.Down, Keys.Down);
            keymap.Add(GamePadKeys.Left, Keys.Left);
            keymap.Add(GamePadKeys.Right, Keys.Right);
        }

        public Pad this[PlayerIndex i]
        {
            get { return pads[(int)i]; }
        }

        /// <summary>
        /// Call once per frame before reading any Pad; a second call in the same frame resets the
        /// edges that the first call set.
        /// </summary>
        public void Update(Game game, KeyboardState keyboard)
        {
            for (int i = 0; i < pads.Length; i++)
                pads[i].Update(GamePad.GetState((PlayerIndex)i), keyboard, i == 0 ? keymap : null);
        }
    }
}
