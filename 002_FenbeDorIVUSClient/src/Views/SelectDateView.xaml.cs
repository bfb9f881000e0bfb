/*
 * Code-behind for a date selection window on the custom window base; the constructor only loads
 * its markup.
 */
using FenbeDor.IVUS.Widgets.Controls;
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// SelectDateView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDateView : CustomWindow
    {
        public SelectDateView()
        {
            InitializeComponent();
        }
    }
}
