/*
 * Abstract base for drawable layers, holding a float position, a size, visibility and a remove
 * flag; subclasses supply paint.
 */
using Microsoft.Xna.Framework;

namespace javax.microedition.lcdui.game
{
    public abstract class Layer
    {
        private float x;
        private float y;
        private bool visible=true;
        private bool removenow;
        private int width;
        private int height;

        public string NameOfImage;

        public int getHeight()
        {
            return this.height;
        }
        public int getWidth()
        {
            return this.width;
        }
        public float getX()
        {
            return this.x;
        }
        public float getY()
        {
            return y;
        }
        public bool isVisible()
        {
            return visible;
        }
        public void move(float dx, float dy)
        {
            x += dx;
            y += dy;
        }
        public abstract void paint(Graphics g);
        public void setPosition(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public void setVisible(bool visible)
        {
            this.visible = visible;
        }
        public void removeNow()
        {
            // Nothing in this class clears the flag once it is set.
            removenow = true;
        }
        public bool isReadyToRemoveNow()
        {
            return removenow;
        }
        public void setWidth(int width)
        {
            this.width = width;
        }
        public void setHeight(int height)
        {
            this.height = height;
        }
        /// <summary>
        /// The float position is truncated toward zero: a layer at (10.7, -0.5) gives a rectangle
        /// at (10, 0).
        /// </summary>
        public Rectangle getBaseRectangle()
        {
            return new Rectangle((int)x, (int)y, width, height);
        }

        



    }
}
