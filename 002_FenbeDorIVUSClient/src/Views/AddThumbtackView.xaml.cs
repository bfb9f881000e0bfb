/*
 * Code-behind for a CustomWindow subclass whose constructor only loads the layout defined in its
 * XAML.
 */
using FenbeDor.IVUS.Widgets.Controls;
using System.Windows;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// AddThumbtackView.xaml 的交互逻辑
    /// </summary>
    public partial class AddThumbtackView : CustomWindow
    {
        public AddThumbtackView()
        {
            InitializeComponent();
        }
    }
}
