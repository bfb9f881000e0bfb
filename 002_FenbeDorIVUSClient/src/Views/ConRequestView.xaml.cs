/*
 * Code-behind for a call-request window that follows left-button drags and, once loaded, sits near
 * the bottom-right of the primary screen.
 */
using FenbeDor.IVUS.Widgets.Dpi;
using System.Windows;
using System.Windows.Input;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// ConRequestView.xaml 的交互逻辑
    /// </summary>
    public partial class ConRequestView : Window
    {
        public ConRequestView()
        {
            InitializeComponent();
            Loaded += ConRequestView_Loaded; 

            this.MouseMove += (s, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };
        }
        void ConRequestView_Loaded(object sender, RoutedEventArgs e)
        {
            // Screen bounds are physical pixels; dividing by the DPI scale gives the
            // device-independent units that Left and Top use, e.g. 1920 / 1.5 = 1280.
            var dpi = DpiHelper.GetSystemDpi();

            // 屏幕宽度-窗口宽度 = 窗口左边距；  窗口左边距 + 窗口宽度 = 窗口的右侧坐标；多屏的时候，左右都会偏移
            Left = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi.DpiScaleX) - Width - 20;

            // 和左边边距设置原理一致
            Top = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / dpi.DpiScaleY) - Height - 60;
        }
    }
}
