/*
 * Sets the shared game constants to a windowed 1280x720 screen and back buffer at scale 1 and 60
 * frames per second, then runs a MidletEncapsulator.
 */
namespace BRICKS4EVER
{
    static class Program
    {
        static void Main(string[] args)
        {
            Sasquatch.helpers.GameConstants.IsFullScreen = false;
            Sasquatch.helpers.GameConstants.BackBufferW = 1280;
            Sasquatch.helpers.GameConstants.BackBufferH = 720;
            Sasquatch.helpers.GameConstants.ScreenScaleX = 1f;
            Sasquatch.helpers.GameConstants.ScreenScaleY = 1f;
            Sasquatch.helpers.GameConstants.ScreenW = 1280;
            Sasquatch.helpers.GameConstants.ScreenH = 720;
            Sasquatch.helpers.GameConstants.FPS = 60;
            // The using block disposes the encapsulator once Run returns.
            using (MidletEncapsulator me = new MidletEncapsulator())
                me.Run();
        }
    }
}
