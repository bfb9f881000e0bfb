/*
 * Code-behind for a thumbtack list window on the custom window base; the constructor only loads
 * its markup.
 */
using FenbeDor.IVUS.Widgets.Controls;
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// ThumbtackListView.xaml 的交互逻辑
    /// </summary>
    public partial class ThumbtackListView : CustomWindow
    {
        public ThumbtackListView()
        {
            InitializeComponent();
        }
    }
}
