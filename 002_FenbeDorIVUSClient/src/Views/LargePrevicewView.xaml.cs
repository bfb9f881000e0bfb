/*
 * Code-behind for a large preview window that only loads its XAML content.
 */
using System.Windows;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// LargePrevicewView.xaml 的交互逻辑
    /// </summary>
    public partial class LargePrevicewView : Window
    {
        public LargePrevicewView()
        {
            InitializeComponent();
        }
    }
}
