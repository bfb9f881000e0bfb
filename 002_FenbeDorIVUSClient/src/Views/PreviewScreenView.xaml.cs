/*
 * Window that opens maximized on a secondary monitor when one exists; when only the primary screen
 * is attached, it stays where it would otherwise appear.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// PreviewScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewScreenView : Window
    {
        public PreviewScreenView()
        {
            InitializeComponent();

            Loaded += (s, e) =>
            {
                WindowState = WindowState.Maximized;
            };
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Moving the native window into the first non-primary screen's working area before it
            // is shown makes the later maximize happen on that monitor.
            var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(d => d.Primary == false);
            if (screen == null)
            {
                return;
            }
            var area = screen.WorkingArea;
            MoveWindow(new System.Windows.Interop.WindowInteropHelper(this).Handle, area.Left, area.Top, area.Width, area.Height, false);
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
