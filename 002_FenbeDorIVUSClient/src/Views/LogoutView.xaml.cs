/*
 * Code-behind for the logout window, a CustomWindow that only loads its XAML.
 */
using System.Windows;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// LogoutView.xaml 的交互逻辑
/// </summary>
public partial class LogoutView : CustomWindow
{
    public LogoutView()
    {
        InitializeComponent();
    }

}
