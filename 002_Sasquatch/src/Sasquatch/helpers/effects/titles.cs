/*
 * Produces jittering position and zoom vectors. Each is refreshed at most once per frequency
 * milliseconds of wall-clock time, and the buffered value is returned in between. getPosition,
 * getZoom and getFactor share x and y, so getFactor returns whatever the last refresh left there.
 */
using System;
using Microsoft.Xna.Framework;

namespace Sasquatch.helpers.effects
{
    public class titles
    {
        public const int POPCASUAL = 0;

        long startTimeP = 0;
        long startTimeZ = 0;

        float x, y;

        float intensity;
        long frequency;

        int TYPE;

        Random RAN;

        /// <summary>
        /// Both stay (0, 0) until their first refresh, which needs more than frequency milliseconds
        /// after construction.
        /// </summary>
        Vector2 bufferedPos;
        Vector2 bufferedZoom;

        public titles(long freq,float intensity, int type)
        {
            RAN = new Random();

            TYPE = type;

            startTimeP = java.lang.system.currentTimeMillis();
            frequency = freq;
            startTimeZ = startTimeP;
            x = 1;
            y = 1;
            this.intensity = intensity;
        }
        public Vector2 getFactor()
        {
            return getFactor(true);
        }
        public Vector2 getFactor(bool update)
        {
            if (update)
            {
                switch (TYPE)
                {
                    case POPCASUAL:
                        // In POPCASUAL mode a value outside (0, 2) becomes 1: x -0.6 left by
                        // getPosition turns into 1, while a zoom of 0.8 is kept; the reset stays
                        // in x and y.
                        if (x <= 0 || x >= 2)
                        {
                            x = 1;
                        }
                        if (y <= 0 || y >= 2)
                        {
                            y = 1;
                        }
                        break;
                }
            }
            return new Vector2(x, y);
        }
        public Vector2 getPosition()
        {
            
            if (java.lang.system.currentTimeMillis() - startTimeP > frequency)
            {
                startTimeP = java.lang.system.currentTimeMillis();
                // NextDouble gives [0, 1), so each offset lies in [-2*intensity, 2*intensity):
                // intensity 5 gives -10 to 10.
                x = (float)((RAN.NextDouble() * 2.0 - 1) * intensity) * 2;
                y = (float)((RAN.NextDouble() * 2.0 - 1) * intensity) * 2;

                bufferedPos = new Vector2(x, y);
            }
            return bufferedPos;
        }
        public Vector2 getZoom()
        {
            if (java.lang.system.currentTimeMillis() - startTimeZ > frequency)
            {
                startTimeZ = java.lang.system.currentTimeMillis();
                // Intensity 5 gives zoom factors from 0.75 up to 1.25.
                x = (float)(0.75 + RAN.NextDouble() * intensity / 10);
                y = (float)(0.75 + RAN.NextDouble() * intensity / 10);

                bufferedZoom = new Vector2(x, y);
            }

            return bufferedZoom;
        }
    }
}
