using Microsoft.Xna.Framework;

namespace Sasquatch.helpers
{
    /// <summary>
    /// Integer geometry helpers shared by the game and the lcdui layer.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Integer square root, rounded down; 0 for values below 1.
        /// </summary>
        public static int sqrt(int v)
        {
            if (v < 1)
                return 0;
            return (int)System.Math.Sqrt(v);
        }

        public static int pointsDistance(int x1, int y1, int x2, int y2)
        {
            return sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        /// <summary>
        /// The overlap of two rectangles; an empty rectangle when they do not overlap.
        /// </summary>
        public static Rectangle Intersection(Rectangle a, Rectangle b)
        {
            return Rectangle.Intersect(a, b);
        }
    }
}
