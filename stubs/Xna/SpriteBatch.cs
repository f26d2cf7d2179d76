// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): SpriteBatch and SpriteFont; strings drawn are recorded and printed as screen lines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        readonly int advance;

        internal SpriteFont(string assetName, float size, float spacing, int? lineSpacing)
        {
            AssetName = assetName;
            // Unlike XNA's SpriteFont, which loads per-character widths from built content, every
            // character here is round(size*0.6) wide and the default line spacing is
            // round(size*4/3); size 14 gives 8-pixel characters and 19-pixel lines, so "abc"
            // measures 24 plus twice Spacing.
            advance = (int)Math.Round(size * 0.6f, MidpointRounding.AwayFromZero);
            Spacing = spacing;
            LineSpacing = lineSpacing ?? (int)Math.Round(size * 4f / 3f, MidpointRounding.AwayFromZero);
        }

        internal string AssetName { get; private set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            if (string.IsNullOrEmpty(text)) return Vector2.Zero;
            string[] lines = text.Replace("\r", "").Split('\n');
            float width = 0;
            foreach (string line in lines)
                if (line.Length > 0) width = Math.Max(width, line.Length * advance + Spacing * (line.Length - 1));
            return new Vector2(width, LineSpacing * lines.Length);
        }

        public Vector2 MeasureString(StringBuilder text) { return MeasureString(text.ToString()); }
    }

    public class SpriteBatch : IDisposable
    {
        static readonly List<(string Text, string Font, Vector2 Position, Vector2 Scale)> frame = new List<(string, string, Vector2, Vector2)>();
        static readonly List<float> widths = new List<float>();
        static readonly List<Texture2D> textures = new List<Texture2D>();
        static IReadOnlyList<string> printed = new string[0];

        /// <summary>Test hook: the screen lines of the last drawn frame, as printed.</summary>
        public static IReadOnlyList<string> ScreenLines { get; private set; } = new string[0];

        /// <summary>Test hook: the strings drawn in the last frame (text, font asset name, top-left position, scale).</summary>
        public static IReadOnlyList<(string Text, string Font, Vector2 Position, Vector2 Scale)> FrameStrings { get; private set; }
            = new (string, string, Vector2, Vector2)[0];

        /// <summary>Test hook: the textures drawn in the last frame, in drawing order.</summary>
        public static IReadOnlyList<Texture2D> FrameTextures { get; private set; } = new Texture2D[0];

        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>
        /// Begin and End do nothing, so drawing without Begin is accepted here, while XNA throws
        /// InvalidOperationException.
        /// </summary>
        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }
        public void Dispose() { }

        /// <summary>
        /// Only the texture is recorded for FrameTextures; nothing is rendered, and color,
        /// rectangles and the other arguments are ignored.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { Record(texture); }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Record(spriteFont, text, position, Vector2.Zero, Vector2.One);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Record(spriteFont, text, position, origin, scale);
        }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Record(spriteFont, text.ToString(), position, origin, scale);
        }

        static void Record(SpriteFont font, string text, Vector2 position, Vector2 origin, Vector2 scale)
        {
            if (font == null) throw new ArgumentNullException("spriteFont");
            if (text == null) throw new ArgumentNullException("text");
            lock (frame)
            {
                // Only the unrotated top-left corner is kept; the rotation, color and layer depth
                // that XNA applies are dropped.
                frame.Add((text, font.AssetName, position - origin * scale, scale));
                widths.Add(font.MeasureString(text).X * scale.X);
            }
        }

        static void Record(Texture2D texture) { lock (frame) textures.Add(texture); }

        internal static void BeginFrame() { lock (frame) { frame.Clear(); widths.Clear(); textures.Clear(); } }

        // Composes the frame's strings into screen lines and prints them when they changed.
        internal static void EndFrame()
        {
            List<string> lines = new List<string>();
            lock (frame)
            {
                FrameStrings = frame.ToArray();
                FrameTextures = textures.ToArray();
                var sorted = frame.Select((s, i) => (S: s, Width: widths[i])).OrderBy(e => e.S.Position.Y).ThenBy(e => e.S.Position.X).ToList();
                StringBuilder line = null;
                for (int i = 0; i < sorted.Count; i++)
                {
                    var s = sorted[i].S;
                    string tag = "[" + FileName(s.Font) + "] ";
                    if (i == 0 || s.Position.Y != sorted[i - 1].S.Position.Y)
                    {
                        if (line != null) lines.Add(line.ToString());
                        line = new StringBuilder(tag);
                    }
                    else
                    {
                        var p = sorted[i - 1].S;
                        if (s.Font != p.Font) line.Append(' ').Append(tag);
                        else if (s.Position.X > p.Position.X + sorted[i - 1].Width + 0.5f) line.Append(' ');
                    }
                    line.Append(s.Text);
                }
                if (line != null) lines.Add(line.ToString());
            }
            ScreenLines = lines;
            if (!lines.SequenceEqual(printed))
            {
                printed = lines;
                StringBuilder sb = new StringBuilder("----\n");
                foreach (string l in lines) sb.Append(l).Append('\n');
                Console.Out.Write(sb.ToString());
                Console.Out.Flush();
            }
        }

        static string FileName(string asset)
        {
            asset = asset ?? "";
            return asset.Substring(asset.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }
    }
}
