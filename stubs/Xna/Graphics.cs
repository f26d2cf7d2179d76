// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): device, textures, effects; nothing is rasterised.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum SurfaceFormat { Color }
    public enum TextureUsage { None, Linear, Tiled }
    public enum Blend { Zero, One, DestinationColor }
    public enum PrimitiveType { TriangleList }

    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }
        public Color(byte r, byte g, byte b, byte a) : this() { R = r; G = g; B = b; A = a; }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Rectangle TitleSafeArea { get { return new Rectangle(X + Width / 10, Y + Height / 10, Width * 8 / 10, Height * 8 / 10); } }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
    }

    public class RenderState
    {
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool ScissorTestEnable { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
    }

    public class TextureCollection
    {
        readonly Texture[] textures = new Texture[16];
        public Texture this[int index] { get { return textures[index]; } set { textures[index] = value; } }
    }

    public class GraphicsDevice
    {
        RenderTarget2D[] targets = new RenderTarget2D[4];

        internal GraphicsDevice(int width, int height)
        {
            PresentationParameters = new PresentationParameters { BackBufferWidth = width, BackBufferHeight = height, BackBufferFormat = SurfaceFormat.Color };
            Viewport = new Viewport { Width = width, Height = height };
            ScissorRectangle = new Rectangle(0, 0, width, height);
            RenderState = new RenderState();
            Textures = new TextureCollection();
        }
        public Viewport Viewport { get; set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public Rectangle ScissorRectangle { get; set; }
        public TextureCollection Textures { get; private set; }
        /// <summary>
        /// Clear and DrawUserIndexedPrimitives change nothing, so textures and targets keep their
        /// pixels; XNA fills the target or rasterises the primitives.
        /// </summary>
        public void Clear(Color color) { }
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { targets[renderTargetIndex] = renderTarget; }
        public RenderTarget GetRenderTarget(int renderTargetIndex) { return targets[renderTargetIndex]; }
        /// <summary>
        /// Leaves resolveTarget's pixels as they were; XNA copies the back buffer into it.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            short[] indexData, int indexOffset, int primitiveCount) where T : struct { }
    }

    public abstract class Texture
    {
        public string Name { get; set; }
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public int LevelCount { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, 1, TextureUsage.None, SurfaceFormat.Color) { }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            // A null graphicsDevice is accepted and stored, which ContentManager relies on when no
            // GraphicsDeviceManager is registered; XNA throws ArgumentNullException.
            if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height");
            GraphicsDevice = graphicsDevice;
            Width = width; Height = height;
            LevelCount = numberLevels > 0 ? numberLevels : 1 + System.Numerics.BitOperations.Log2((uint)Math.Max(width, height));
            TextureUsage = usage; Format = format;
            pixels = new Color[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public TextureUsage TextureUsage { get; private set; }
        public SurfaceFormat Format { get; private set; }

        public void GetData<T>(T[] data) where T : struct
        {
            GetData(0, null, data, 0, data.Length);
        }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Rectangle r = rect ?? new Rectangle(0, 0, Width, Height);
            if (r.X < 0 || r.Y < 0 || r.Right > Width || r.Bottom > Height) throw new ArgumentException("rect is outside the texture");
            Color[] px = new Color[r.Width * r.Height];
            for (int y = 0; y < r.Height; y++) Array.Copy(pixels, (r.Y + y) * Width + r.X, px, y * r.Width, r.Width);
            // Only Color and byte arrays are read here; XNA also accepts other struct types whose
            // size fits the surface format.
            Color[] colors = data as Color[];
            byte[] bytes = data as byte[];
            if (colors != null)
            {
                if (elementCount != px.Length) throw new ArgumentException("elementCount does not match the rectangle");
                Array.Copy(px, 0, colors, startIndex, elementCount);
            }
            else if (bytes != null)
            {
                if (elementCount != px.Length * 4) throw new ArgumentException("elementCount does not match the rectangle");
                for (int i = 0; i < px.Length; i++)
                {
                    bytes[startIndex + i * 4] = px[i].R; bytes[startIndex + i * 4 + 1] = px[i].G;
                    bytes[startIndex + i * 4 + 2] = px[i].B; bytes[startIndex + i * 4 + 3] = px[i].A;
                }
            }
            else throw new NotSupportedException("GetData supports Color and byte");
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Color[] colors = data as Color[];
            byte[] bytes = data as byte[];
            if (colors != null && colors.Length == pixels.Length) Array.Copy(colors, pixels, pixels.Length);
            else if (bytes != null && bytes.Length == pixels.Length * 4)
                for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(bytes[i * 4], bytes[i * 4 + 1], bytes[i * 4 + 2], bytes[i * 4 + 3]);
            else throw new ArgumentException("The size of the data passed in is too large or too small for this resource.");
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels, TextureUsage.None, format) { }
    }

    public abstract class RenderTarget : IDisposable
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public void Dispose() { }
    }

    public class RenderTarget2D : RenderTarget
    {
        readonly Texture2D texture;
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            Width = width; Height = height;
            texture = new Texture2D(graphicsDevice, width, height, numberLevels, TextureUsage.None, format);
        }
        /// <summary>
        /// Always returns the same texture, and nothing is ever drawn into it, so it holds only
        /// what SetData wrote (otherwise all transparent black). In XNA it holds whatever was
        /// rendered to the target.
        /// </summary>
        public Texture2D GetTexture() { return texture; }
    }

    public class Effect
    {
        EffectTechnique current;
        internal Effect() { Parameters = new EffectParameterCollection(); Techniques = new EffectTechniqueCollection(); }
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique
        {
            get { return current ?? (current = Techniques.First()); }
            set { current = value; }
        }
        public void Begin() { }
        public void End() { }
    }

    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> items = new Dictionary<string, EffectParameter>();
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p;
                // An unknown name creates and keeps a new parameter, so any name reads back what
                // was set on it; XNA returns null for a name the effect does not declare.
                if (!items.TryGetValue(name, out p)) items[name] = p = new EffectParameter();
                return p;
            }
        }
    }

    public class EffectParameter
    {
        object value;
        public void SetValue(int v) { value = v; }
        public void SetValue(float v) { value = v; }
        public void SetValue(float[] v) { value = v == null ? null : (float[])v.Clone(); }
        public void SetValue(Vector2 v) { value = v; }
        public void SetValue(Vector2[] v) { value = v == null ? null : (Vector2[])v.Clone(); }
        public void SetValue(Texture v) { value = v; }
        public float GetValueSingle() { return value is float ? (float)value : 0f; }
        public float[] GetValueSingleArray(int count) { return Copy(value as float[], count); }
        public Vector2[] GetValueVector2Array(int count) { return Copy(value as Vector2[], count); }
        static T[] Copy<T>(T[] src, int count)
        {
            T[] r = new T[count];
            if (src != null) Array.Copy(src, r, Math.Min(count, src.Length));
            return r;
        }
    }

    public class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> items = new Dictionary<string, EffectTechnique>();
        readonly List<EffectTechnique> order = new List<EffectTechnique>();
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t;
                // Any name creates a technique here, the first one becoming CurrentTechnique's
                // default; XNA returns null for a technique the effect lacks.
                if (!items.TryGetValue(name, out t)) { items[name] = t = new EffectTechnique(); order.Add(t); }
                return t;
            }
        }
        internal EffectTechnique First() { return order.Count > 0 ? order[0] : this["Technique1"]; }
    }

    public class EffectTechnique
    {
        public EffectPassCollection Passes { get; } = new EffectPassCollection();
    }

    public class EffectPassCollection
    {
        /// <summary>
        /// Every technique here has exactly one pass that does nothing; in XNA the passes come from
        /// the compiled effect.
        /// </summary>
        readonly EffectPass[] passes = { new EffectPass() };
        public int Count { get { return passes.Length; } }
        public EffectPass this[int index] { get { return passes[index]; } }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }
}
