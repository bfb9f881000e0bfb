/*
 * Code-behind for the video view; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// RtcVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class RtcVideoView : UserControl
    {
        public RtcVideoView()
        {
            InitializeComponent();
        }
    }
}
