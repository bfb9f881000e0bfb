namespace FenbeDor.IVUS.Widgets.Dpi
{
    /// <summary>
    /// DPI 缩放比例（1.0 为 96 DPI）
    /// </summary>
    public class Dpi
    {
        /// <summary>
        /// Scale 1.5 means 96 * 1.5 = 144 DPI.
        /// </summary>
        public Dpi(double dpiScaleX, double dpiScaleY)
        {
            DpiScaleX = dpiScaleX;
            DpiScaleY = dpiScaleY;
        }

        public double DpiScaleX { get; }
        public double DpiScaleY { get; }
    }
}
