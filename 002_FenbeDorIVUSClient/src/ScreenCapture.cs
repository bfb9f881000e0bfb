using System.Drawing;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 主屏幕截图
    /// </summary>
    public class ScreenCapture
    {
        public Bitmap GetBitmapOfScreen()
        {
            var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // Only the primary screen is copied; the caller owns the returned Bitmap and must
            // dispose it.
            var bitmap = new Bitmap(bounds.Width, bounds.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bitmap;
        }
    }
}
