/*
 * Code-behind for the shell window; its constructor only loads the XAML-defined content.
 */
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
///     ShellView.xaml 的交互逻辑
/// </summary>
public partial class ShellView : CustomWindow
{
    public ShellView()
    {
        InitializeComponent();
    }
}
