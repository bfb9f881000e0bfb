/*
 * Code-behind for a window built on the shared custom window base; the constructor only loads its
 * markup-defined layout.
 */
using FenbeDor.IVUS.Widgets.Controls;
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// AddDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class AddDeviceView : CustomWindow
    {
        public AddDeviceView()
        {
            // InitializeComponent must run first so named elements from the markup exist before
            // use.
            InitializeComponent();
        }
    }
}
