using Microsoft.Xna.Framework;

namespace javax.microedition.lcdui.game
{
    /// <summary>
    /// Result of a collision test: whether it hit, the average contact point, the surface normal,
    /// the number of overlapping pixels and the object hit.
    /// </summary>
    public class collisionInfo
    {
        public bool collides;
        public Vector2 position;
        public Vector2 normal;
        public int quantity;
        public object obj;

        public void clear()
        {
            collides = false;
            position = Vector2.Zero;
            normal = Vector2.Zero;
            quantity = 0;
            obj = null;
        }
    }

    /// <summary>
    /// A sprite carried by another sprite, placed at position in the parent's frame.
    /// </summary>
    public class spriteComponent
    {
        public Sprite thesprite;
        public Vector2 position;
    }
}
