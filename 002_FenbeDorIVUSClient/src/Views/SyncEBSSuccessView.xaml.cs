/*
 * Code-behind for the window shown after EBS sync succeeds, on the custom window base; it only
 * loads markup.
 */
using System.Windows;
using System.Windows.Controls;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// SyncEBSSuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncEBSSuccessView : CustomWindow
    {
        public SyncEBSSuccessView()
        {
            InitializeComponent();
        }
    }
}
