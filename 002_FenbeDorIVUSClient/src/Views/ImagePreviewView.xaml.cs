/*
 * Code-behind for an image preview window on the custom window base; the constructor only loads
 * its markup.
 */
using System.Windows;
using System.Windows.Controls;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// ImagePreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePreviewView : CustomWindow
    {
        public ImagePreviewView()
        {
            InitializeComponent();
        }
    }
}
