// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Content): loads PNG, .spritefont, placeholder .fx and .wav from Content/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        readonly IServiceProvider services;

        public ContentManager(IServiceProvider serviceProvider) { services = serviceProvider; RootDirectory = ""; }

        public string RootDirectory { get; set; }

        /// <summary>
        /// Only empties the cache, so later Load calls read the files again; XNA's ContentManager
        /// disposes the loaded assets and throws ObjectDisposedException on any later Load.
        /// </summary>
        public void Dispose() { lock (loaded) loaded.Clear(); }

        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(key, out asset)) loaded[key] = asset = Read(typeof(T), key);
                return (T)asset;
            }
        }

        object Read(Type type, string asset)
        {
            string path = Path.Combine(AppContext.BaseDirectory, (RootDirectory ?? "").Replace('\\', '/'), asset);
            string ext = type == typeof(Texture2D) ? ".png" : type == typeof(SpriteFont) ? ".spritefont"
                : type == typeof(Effect) ? ".fx" : type == typeof(SoundEffect) ? ".wav" : null;
            if (ext == null) throw new ContentLoadException("Cannot load " + asset + " as " + type.Name + ".", null);
            if (!File.Exists(path + ext))
                throw new ContentLoadException("Error loading \"" + asset + "\". File not found.", new FileNotFoundException(null, path + ext));
            if (ext == ".png")
            {
                ImageResult img;
                using (FileStream fs = File.OpenRead(path + ".png")) img = ImageResult.FromStream(fs, ColorComponents.RedGreenBlueAlpha);
                GraphicsDeviceManager gdm = services == null ? null : services.GetService(typeof(GraphicsDeviceManager)) as GraphicsDeviceManager;
                Texture2D t = new Texture2D(gdm == null ? null : gdm.GraphicsDevice, img.Width, img.Height) { Name = asset };
                t.SetData(img.Data);
                return t;
            }
            if (ext == ".spritefont")
            {
                XElement[] all = XDocument.Load(path + ext).Descendants().ToArray();
                Func<string, string> get = n => all.Where(e => e.Name.LocalName == n).Select(e => e.Value.Trim()).FirstOrDefault();
                string ls = get("LineSpacing");
                return new SpriteFont(asset, float.Parse(get("Size"), CultureInfo.InvariantCulture),
                    float.Parse(get("Spacing") ?? "0", CultureInfo.InvariantCulture),
                    ls == null ? (int?)null : int.Parse(ls, CultureInfo.InvariantCulture));
            }
            // The .fx file only has to exist and its contents are not read; XNA loads the compiled
            // effect.
            if (ext == ".fx") return new Effect();
            return new SoundEffect(asset);
        }
    }
}
