// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Input): pads (driven by tests or by stdin lines in Game.Run), keyboard with no keys pressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released, Pressed }

    [Flags]
    public enum Buttons
    {
        /// <summary>
        /// Only these buttons exist here, while XNA's Buttons also has shoulder and stick-click
        /// flags; the members shown carry the same values as in XNA.
        /// </summary>
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public struct KeyboardState
    {
        public bool IsKeyDown(Keys key) { return false; }
    }

    public static class Keyboard
    {
        /// <summary>
        /// Returns an empty state instead of polling the keyboard as XNA does, so IsKeyDown is
        /// false for every key.
        /// </summary>
        public static KeyboardState GetState() { return new KeyboardState(); }
    }

    public struct GamePadButtons
    {
        readonly Buttons held;
        public GamePadButtons(Buttons buttons) { held = buttons; }
        ButtonState S(Buttons b) { return (held & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState A { get { return S(Buttons.A); } }
        public ButtonState B { get { return S(Buttons.B); } }
        public ButtonState X { get { return S(Buttons.X); } }
        public ButtonState Y { get { return S(Buttons.Y); } }
        /// <summary>
        /// No Back, shoulder or stick properties exist here, unlike XNA's GamePadButtons; a held
        /// Back is seen only through GamePadState.IsButtonDown(Buttons.Back).
        /// </summary>
        public ButtonState Start { get { return S(Buttons.Start); } }
    }

    public struct GamePadDPad
    {
        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
            : this() { Up = upValue; Down = downValue; Left = leftValue; Right = rightValue; }
        public ButtonState Up { get; private set; }
        public ButtonState Down { get; private set; }
        public ButtonState Left { get; private set; }
        public ButtonState Right { get; private set; }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick) : this() { Left = leftThumbstick; Right = rightThumbstick; }
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float leftTrigger, float rightTrigger) : this() { Left = leftTrigger; Right = rightTrigger; }
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadState
    {
        readonly Buttons held;

        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
            : this()
        {
            foreach (Buttons b in buttons) held |= b;
            IsConnected = true;
            ThumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            Triggers = new GamePadTriggers(leftTrigger, rightTrigger);
        }

        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get { return new GamePadButtons(held); } }
        public GamePadDPad DPad
        {
            get
            {
                Buttons h = held;
                Func<Input.Buttons, ButtonState> s = b => (h & b) != 0 ? ButtonState.Pressed : ButtonState.Released;
                return new GamePadDPad(s(Input.Buttons.DPadUp), s(Input.Buttons.DPadDown), s(Input.Buttons.DPadLeft), s(Input.Buttons.DPadRight));
            }
        }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }
        public bool IsButtonDown(Buttons button) { return (held & button) == button; }
    }

    public static class GamePad
    {
        /// <summary>
        /// Unlike XNA, nothing here reads real controllers: pad One starts connected with nothing
        /// held, pads Two to Four start disconnected (a default GamePadState has IsConnected
        /// false), and GetState returns whatever SetState or the stdin lines last stored.
        /// </summary>
        static readonly GamePadState[] states = { new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0), new GamePadState(), new GamePadState(), new GamePadState() };

        public static GamePadState GetState(PlayerIndex playerIndex) { lock (states) return states[(int)playerIndex]; }

        /// <summary>Test hook: sets what GetState returns for a pad (new GamePadState() is a disconnected pad).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state) { lock (states) states[(int)playerIndex] = state; }
    }

    // Drives the pads from stdin lines while Game.Run runs; see NextFrame.
    static class StdinPads
    {
        static readonly Queue<string> lines = new Queue<string>();
        static readonly Queue<KeyValuePair<Action, int>> steps = new Queue<KeyValuePair<Action, int>>();
        static Action current;
        static int remaining;
        static bool started, ended;

        internal static void Start()
        {
            if (started) return;
            started = true;
            Thread t = new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lock (lines) lines.Enqueue(l);
                lock (lines) ended = true;
            });
            t.IsBackground = true;
            t.Start();
        }

        // Applies the input for one frame; returns true once stdin has ended and every queued line was played.
        internal static bool NextFrame()
        {
            while (remaining == 0)
            {
                if (steps.Count > 0) { var s = steps.Dequeue(); current = s.Key; remaining = s.Value; continue; }
                string line;
                lock (lines)
                {
                    if (lines.Count == 0) return ended;
                    line = lines.Dequeue();
                }
                Parse(line);
            }
            current();
            remaining--;
            return false;
        }

        static void Step(Action a, int frames) { if (frames > 0) steps.Enqueue(new KeyValuePair<Action, int>(a, frames)); }

        static void Parse(string line)
        {
            Action nothing = () => { };
            string[] w = line.Trim().ToLowerInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int n, pad = 0, start = 0, frames = 1;
            if (w.Length == 0) { Step(nothing, 1); return; }
            if (w.Length == 1 && int.TryParse(w[0], out n)) { Step(nothing, n); return; }
            if (w[0] == "unplug")
            {
                if (w.Length == 2 && int.TryParse(w[1], out n) && n >= 1 && n <= 4)
                    Step(() => GamePad.SetState((PlayerIndex)(n - 1), new GamePadState()), 1);
                else Console.Error.WriteLine("input: expected 'unplug 1..4': " + line);
                return;
            }
            if (int.TryParse(w[0], out n))
            {
                start = 1;
                if (n >= 1 && n <= 4) pad = n - 1; else Console.Error.WriteLine("input: no pad " + w[0] + " (1..4)");
            }
            List<Buttons> held = new List<Buttons>();
            Vector2 ls = Vector2.Zero, rs = Vector2.Zero;
            float lt = 0, rt = 0;
            for (int i = start; i < w.Length; i++)
            {
                float x, y;
                switch (w[i])
                {
                    case "a": held.Add(Buttons.A); break;
                    case "b": held.Add(Buttons.B); break;
                    case "x": held.Add(Buttons.X); break;
                    case "y": held.Add(Buttons.Y); break;
                    case "start": held.Add(Buttons.Start); break;
                    case "back": held.Add(Buttons.Back); break;
                    case "up": held.Add(Buttons.DPadUp); break;
                    case "down": held.Add(Buttons.DPadDown); break;
                    case "left": held.Add(Buttons.DPadLeft); break;
                    case "right": held.Add(Buttons.DPadRight); break;
                    case "lt": lt = 1; break;
                    case "rt": rt = 1; break;
                    case "ls":
                    case "rs":
                        if (i + 2 < w.Length && float.TryParse(w[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                            && float.TryParse(w[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                        {
                            if (w[i] == "ls") ls = new Vector2(x, y); else rs = new Vector2(x, y);
                            i += 2;
                        }
                        else Console.Error.WriteLine("input: expected '" + w[i].ToUpperInvariant() + " x y'");
                        break;
                    default:
                        if (i == w.Length - 1 && int.TryParse(w[i], out n) && n >= 0) frames = n;
                        else Console.Error.WriteLine("input: unknown word '" + w[i] + "'");
                        break;
                }
            }
            PlayerIndex p = (PlayerIndex)pad;
            GamePadState state = new GamePadState(ls, rs, lt, rt, held.ToArray());
            GamePadState released = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0);
            bool holds = held.Count > 0 || lt != 0 || rt != 0 || ls != Vector2.Zero || rs != Vector2.Zero;
            Step(() => GamePad.SetState(p, state), frames);
            if (holds) Step(() => GamePad.SetState(p, released), 1);
        }
    }
}
