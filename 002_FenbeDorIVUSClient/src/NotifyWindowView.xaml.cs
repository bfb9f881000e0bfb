/*
 * Code-behind for the notify window; the constructor only loads its XAML-defined content.
 */
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client;

/// <summary>
///     NotifyWindowView.xaml 的交互逻辑
/// </summary>
public partial class NotifyWindowView : CustomWindow
{
    public NotifyWindowView()
    {
        InitializeComponent();
    }
}
