using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace javax.microedition.lcdui
{
    /// <summary>
    /// Wraps a SpriteFont behind a Java-style font API. Extra line spacing is added only to the
    /// height, not to drawing.
    /// </summary>
    public class font
    {
        /// <summary>
        /// Null until the game assigns it; getFont then returns null for every name.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, font> FONT;

        private SpriteFont thefont;
        private bool spritefonttype;

        private int lineSpacing = 0;
        private int spacing = 0;


        /// <summary>
        /// Given a spritefont, constructs a font object with solid cargo.
        /// </summary>
        /// <param name="f">SpriteFont with glyph cargo.</param>
        public font(SpriteFont f){
            thefont = f; spritefonttype = true;
        }

        public static font getFont(string s)
        {
            font f = null;
            if (FONT != null)
                FONT.TryGetValue(s, out f);
            return f;
        }

        /// <summary>
        /// Returns the line spacing of the underlying sprite font.
        /// </summary>
        /// <returns>Line spacing in pixels.</returns>
        public int getBaselinePosition()
        {
            // Returns the font's full line spacing, not a true baseline offset.
            return thefont.LineSpacing;
        }
        /// <summary>
        /// Self explanatory.
        /// </summary>
        /// <returns>Font height in pixels.</returns>
        public int getHeight()
        {
            // Measures a single "A" as the glyph height, then adds the extra line spacing set
            // through setLineSpacing.
            return (int)thefont.MeasureString("A").Y + lineSpacing;
        }
        /// <summary>
        /// Sets the line spacing on multiple strings drawn with this font.
        /// </summary>
        /// <param name="ls">Pixel by pixel.</param>
        public void setLineSpacing(int ls)
        {
            lineSpacing = ls;
        }
        /// <summary>
        /// Set the spacing between characters in XNA.
        /// </summary>
        /// <param name="sp">Self explanatory.</param>
        public void setSpacing(int sp)
        {
            // Writes straight to the SpriteFont, so every wrapper sharing that SpriteFont sees the
            // change. The local spacing field is left untouched.
            thefont.Spacing = sp;
        }

        /// <summary>
        /// How many pixels wide a string is with this font.
        /// </summary>
        /// <param name="s">string to measure.</param>
        /// <returns>Width of s in pixels.</returns>
        public int stringWidth(string s)
        {
            Vector2 result = thefont.MeasureString(s);
            return (int)result.X;
        }

        /// <summary>
        /// How many pixels wide a string is with this font.
        /// </summary>
        /// <param name="s">string to measure.</param>
        /// <returns>Width of s in pixels.</returns>
        public int stringWidth(System.Text.StringBuilder s)
        {
            Vector2 result = thefont.MeasureString(s);
            return (int)result.X;
        }

        /// <summary>
        /// Measures the width of a single character.
        /// Does not encounter spacing when used with for loop.
        /// </summary>
        /// <param name="s">Character to measure.</param>
        /// <returns>Width of the character in pixels.</returns>
        public int charWidth(char s)
        {
            // A lone character is measured without inter-character spacing, so summing charWidth
            // over a string can differ from stringWidth.
            Vector2 result = thefont.MeasureString(s.ToString());
            return (int)result.X;
        }

        /// <summary>
        /// Return the XNA accessor spacing payload and
        /// this(declared) member variables.
        /// </summary>
        public int getSpacing()
        {
            // The local spacing is always 0 because nothing here sets it, so this returns only the
            // SpriteFont spacing truncated to whole pixels.
            return (int)thefont.Spacing + spacing;
        }

        public void drawstring(Graphics g, string s, int x, int y)
        {
            // A scale of Vector2.One draws the text at its native size.
            drawstring(g, s, x, y, Vector2.One);
        }

        public void drawstring(Graphics g, System.Text.StringBuilder s, int x, int y)
        {
            drawstring(g, s, x, y, Vector2.One);
        }

        public void drawstring(Graphics g, string s, int x, int y, Vector2 z)
        {
            g.drawString(s, thefont, x, y, z, null);
        }
        public void drawstring(Graphics g, System.Text.StringBuilder s, int x, int y, Vector2 z)
        {
            g.drawString(s, thefont, x, y, z, null);
        }

        public void drawstring(Graphics g, string s, int x, int y, Vector2 z, Effect fx)
        {
            g.drawString(s, thefont, x, y, z, fx);
        }
        public void drawstring(Graphics g, string s, int x, int y, Effect fx)
        {
            g.drawString(s, thefont, x, y, fx);
        }
    }
}
