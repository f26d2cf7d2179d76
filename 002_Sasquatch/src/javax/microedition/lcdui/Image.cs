using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace javax.microedition.lcdui
{    
    /// <summary>
    /// Texture-backed image with Java-style accessors. The static members must be set before any
    /// image is created or loaded, or the factories hit a null manager.
    /// </summary>
    public class Image : Texture2D
    {
        static GraphicsDeviceManager GraphicsDevMan;
        static ContentManager ContentMan;
        static ArrayList textures;

        public Image(GraphicsDevice graphicsDevice, int width, int height, 
            int numberLevels, TextureUsage usage, SurfaceFormat format) : 
            base(graphicsDevice, width, height, numberLevels, usage, format)
        {
        }

        public Image(GraphicsDevice graphicsDevice, int width, int height) : 
            base(graphicsDevice, width, height){
        }

        /// <summary>
        /// Needs setGraphicsDeviceManager to have been called, because the device comes from the
        /// static manager.
        /// </summary>
        public Image(int width, int height) : 
            base(GraphicsDevMan.GraphicsDevice, width, height, 0, TextureUsage.Linear, SurfaceFormat.Color)
        {
        }

        /// <summary>
        /// This will give a Texture2D a Image form while keeping the
        /// data.
        /// </summary>
        public Image(Texture2D tx) :
            base(tx.GraphicsDevice, tx.Width, tx.Height,
            tx.LevelCount, tx.TextureUsage, tx.Format){
            // Pixels are copied through a Color array, so the source must use a format that maps
            // to Color.
            Color[] data = new Color[tx.Width * tx.Height];
            tx.GetData<Color>(data);
            SetData(data);
        }

        /// <summary>
        /// Assigns a system content manager to this image class.
        /// The content manager is used for loading raw image
        /// data.
        /// </summary>
        public static void setContentManager(ContentManager c)
        {
            ContentMan = c;
        }
        /// <summary>
        /// Access the content manager previously assigned with
        /// setContentManager.
        /// </summary>
        public static ContentManager getContentManager()
        {
            return ContentMan;
        }

        /// <summary>
        /// Stores a list of objects consisting of stringname/texture
        /// pairs. These texture images are previously files loaded with
        /// the content manager on a ContentReader instance.
        /// </summary>
        public static void setContents(ArrayList t)
        {
            textures = t;
        }
        /// <summary>
        /// Assigns a system graphics device manager to this image class.
        /// Its graphics device is used for creating new images.
        /// </summary>
        public static void setGraphicsDeviceManager(GraphicsDeviceManager g)
        {
            GraphicsDevMan = g;
        }

        /// <summary>
        /// Simple accessor to get the width of this object.
        /// </summary>
        /// <returns>Width of this image.</returns>
        public int getWidth(){
            return Width;
        }
        /// <summary>
        /// Simple accessor to get the height of this object.
        /// </summary>
        /// <returns>Height of this image.</returns>
        public int getHeight()
        {
            return Height;
        }

        /// <summary>
        /// Creates a blank image to be manipulated and retrieved.
        /// </summary>
        /// <param name="w">Width of the new image.</param>
        /// <param name="h">Height of the new image.</param>
        /// <returns>Image of set width and height.</returns>
        public static Image createImage(int w, int h)
        {
            // A single mip level with no usage flags; zero or negative sizes are passed straight
            // to the device.
            return new Image(GraphicsDevMan.GraphicsDevice, w, h, 1,
                TextureUsage.None, SurfaceFormat.Color);
        }
        /// <summary>
        /// Creates a blank image to be manipulated and retrieved.
        /// </summary>
        /// <param name="w">Width of the new image</param>
        /// <param name="h">Height of the new image</param>
        /// <param name="color">Background color for the new image (not applied)</param>
        /// <param name="alpha">Alpha value of the Image (not applied)</param>
        /// <returns>Image of set width and height, or null if either is not positive.</returns>
        public static Image createImage(int w, int h, int color, int alpha)
        {
            // Non-positive sizes give null instead of a device error. color and alpha are accepted
            // but never used to fill pixels.
            if (w <= 0)
                return null;
            if (h <= 0)
                return null;


            Image image = new Image(GraphicsDevMan.GraphicsDevice, w, h, 1,
                TextureUsage.None, SurfaceFormat.Color);
            return image;
        }
        /// <summary>
        /// Creates a blank image to be manipulated and retrieved.
        /// </summary>
        /// <param name="w">Width of the new image</param>
        /// <param name="h">Height of the new image</param>
        /// <param name="color">Background color for the new image (not applied)</param>
        /// <returns>Returns image.</returns>
        public static Image createImage(int w, int h, int color)
        {
            // The alpha of 255 passed here is unused as well.
            return createImage(w, h, color, 255);
        }

        /// <summary>
        /// Takes an asset name and attempts to turn it into an image object.
        /// The stored contents are searched first, then the content manager is used.
        /// </summary>
        /// <param name="assetName">Name of the asset to load.</param>
        /// <returns>The image, or null if loading failed.</returns>
        public static Image createImage(string assetName)
        {
            Texture2D t = null;
            if (textures != null)
            {
                // Each entry must be an object array holding a string name at index 0 and a
                // Texture2D at index 1, or the casts throw.
                foreach (object[] s in textures)
                {
                    if ((string)s[0] == assetName)
                    {
                        t = (Texture2D)s[1];
                        // The first matching name wins, so a duplicate name later in the list is
                        // never reached.
                        break;
                    }
                }
            }

            if (t == null)
            {
                try{
                // Falls back to the content manager only when the name is not in the stored list.
                t = ContentMan.Load<Texture2D>(assetName);
                t.Name = assetName;                    
                }catch(Exception exception){
// A failed load is logged and returns null instead of throwing, so callers must check for null.
Console.WriteLine("######## error loading " + assetName + " - " + exception.Message);
                return null;
                }
                
            }

            // The result is always a fresh single-level Color texture copied from the source, so
            // the returned image is a separate texture, not the cached or loaded one.
            Image resultimage = new Image(GraphicsDevMan.GraphicsDevice, t.Width, t.Height,
                1, TextureUsage.Tiled, SurfaceFormat.Color);
            Color[] d = new Color[t.Width * t.Height];
            t.GetData<Color>(d);
            resultimage.SetData<Color>(d);
            resultimage.Name = assetName;

            return resultimage;
        }
        
        /// <summary>
        /// Creates an image given the data.
        /// </summary>
        /// <param name="data">Raw pixel data of the image.</param>
        public static Image createImage(int width, int height, byte[] data,
            int numberLevels, SurfaceFormat format)
        {
            // The byte array length must match what SetData expects for the given size and format,
            // or SetData throws.
            Image image = new Image(GraphicsDevMan.GraphicsDevice, width, height,
                numberLevels, TextureUsage.None, format);
            image.SetData<byte>(data);
            return image;
        }
    }
}
