/*
 * Gives java.util.Random style method names over System.Random. setSeed ignores its value, so the
 * seed chosen by the parameterless constructor stays in use, and nextInt(max) returns values from
 * 0 to max minus one.
 */
using System;

namespace java.util {
    public class Random : System.Random {
        public Random() {
        }

        public void setSeed(double v) {
        }

        public int nextInt() {
            return base.Next();
        }

        public int nextInt(int max) {
            return base.Next(max);
        }
    }
}
