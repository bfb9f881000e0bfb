using System.Runtime.InteropServices;

namespace FenbeDor.IVUS.Widgets.Dpi
{
    public static class DpiHelper
    {
        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        /// <summary>
        /// 系统 DPI 的缩放比例
        /// </summary>
        public static Dpi GetSystemDpi()
        {
            var scale = GetDpiForSystem() / 96.0;
            return new Dpi(scale, scale);
        }
    }
}
