/*
 * Gives a clock in 100 ns DateTime ticks that starts from the wall-clock time at Init and then
 * advances by Stopwatch time scaled by tickScale. Init must run before NowTicks is read.
 */
using System;
using System.Diagnostics;

namespace Sasquatch.helpers.Highscores2 {
    public class Timing {
        static Stopwatch timer;
        static long baseTicks;
        static double tickScale;

        public static void Init() {
            baseTicks = DateTime.Now.Ticks;
            timer = Stopwatch.StartNew();
            tickScale = 10000000.0 / Stopwatch.Frequency;
        }

        public static long NowTicks {
            get { return baseTicks + (long)(timer.ElapsedTicks * tickScale); }
        }

        public static void AdjustRate(double mul) {
            // Rescales all the elapsed time, not only the time from now on: doubling tickScale
            // doubles the whole elapsed part.
            tickScale *= mul;
        }

        public static void JumpTime(long ticks) {
            baseTicks += ticks;
        }
    }
}
