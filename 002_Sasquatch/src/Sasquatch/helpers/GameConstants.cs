using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers
{
    /// <summary>
    /// Process-wide display and game settings used so drawing matches on any hardware. Defaults
    /// describe a 1280x720 window at 60 FPS, not full screen.
    /// </summary>
    public static class GameConstants
    {
        //Custom herlperers so drawing works the same on any hardware
        private static float screenScaleX = 1.0f;
        private static float screenScaleY = 1.0f;
        private static string skin;
        private static bool issdtv = false;

        /// <summary>
        /// The game is fullscreen if set to true.
        /// </summary>
        public static bool IsFullScreen
        {
            // Only stored here; changing it does not apply anything to the device.
            get { return isFullScreen; }
            set { isFullScreen = value; }
        }

        /// <summary>
        /// Width of the screen in pixels.
        /// </summary>
        public static int ScreenW
        {
            get { return screenW; }
            set { screenW = value; }
        }

        /// <summary>
        /// Height of the screen in pixels.
        /// </summary>
        public static int ScreenH
        {
            get { return screenH; }
            set { screenH = value; }
        }

        /// <summary>
        /// Scale of horizontal dimension.
        /// </summary>
        public static float ScreenScaleX
        {
            // Scale factors start at 1, meaning no scaling; nothing here keeps them in step with
            // ScreenW or the back buffer.
            get { return screenScaleX; }
            set { screenScaleX = value; }
        }

        /// <summary>
        /// Scale of vertical dimension.
        /// </summary>
        public static float ScreenScaleY
        {
            get { return screenScaleY; }
            set { screenScaleY = value; }
        }

        /// <summary>
        /// Backbuffer width in pixels.
        /// </summary>
        public static int BackBufferW
        {
            get { return backBufferW; }
            set { backBufferW = value; }
        }

        /// <summary>
        /// backbuffer height in pixels.
        /// </summary>
        public static int BackBufferH
        {
            get { return backBufferH; }
            set { backBufferH = value; }
        }

        /// <summary>
        /// desired frames per second for game logics.
        /// </summary>
        public static int FPS
        {
            // A stored target only; nothing here sets the game's timestep from it.
            get { return fPS; }
            set { fPS = value; }
        }

        /// <summary>
        /// Offset coordinates in screen space.
        /// </summary>
        public static int SCREENOFFSETX
        {
            // Offsets start at zero and are not checked against the screen size.
            get { return SCREENOFFSETx; }
            set { SCREENOFFSETx = value; }
        }

        /// <summary>
        /// Offset coordinates in screen space.
        /// </summary>
        public static int SCREENOFFSETY
        {
            get { return SCREENOFFSETy; }
            set { SCREENOFFSETy = value; }
        }

        /// <summary>
        /// Skin string.
        /// </summary>
        public static string SKIN
        {
            get { return skin; }
            set { skin = value; }
        }

        /// <summary>
        /// Platform dependent hardware setting.
        /// For example, Xbox 360 SDTV or Xbox 360 HDTV.
        /// </summary>
        public static bool isSDTV
        {
            get { return issdtv; }
            set { issdtv = value; }
        }

        public static int BLOOMSETTING
        {
            get { return bloomSettingsIndex; }
            set { bloomSettingsIndex = value; }
        }

        /// <summary>
        /// An index into a set of bloom settings defined elsewhere; the value is not range-checked.
        /// </summary>
        private static int bloomSettingsIndex = 12;
        private static int screenW = 1280;
        private static int screenH = 720;

        private static bool isFullScreen = false;
        private static int backBufferW = 1280;
        private static int backBufferH = 720;
        private static int fPS = 60;
        private static int SCREENOFFSETx = 0;
        private static int SCREENOFFSETy = 0;
    }
}
