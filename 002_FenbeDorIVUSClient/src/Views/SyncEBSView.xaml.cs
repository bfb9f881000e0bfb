/*
 * Code-behind for an EBS sync window on the custom window base; the constructor only loads its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// SyncEBSView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncEBSView : CustomWindow
    {
        public SyncEBSView()
        {
            InitializeComponent();
        }
    }
}
