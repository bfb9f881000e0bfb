/*
 * Window that fills the primary screen: before showing, it moves its native handle to the primary
 * working area, then maximizes once loaded so it stays on that monitor.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// RemoteControlView.xaml 的交互逻辑
    /// </summary>
    public partial class RemoteControlView : Window
    {
        public RemoteControlView()
        {
            InitializeComponent();

            Loaded += (_, _) =>
            {
                WindowState = WindowState.Maximized;
            };
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The working area excludes the taskbar and is given in physical pixels, which
            // MoveWindow expects.
            var area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            MoveWindow(new System.Windows.Interop.WindowInteropHelper(this).Handle, area.Left, area.Top, area.Width, area.Height, false);
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
