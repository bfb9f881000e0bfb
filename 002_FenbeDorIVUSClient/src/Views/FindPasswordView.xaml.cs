/*
 * Code-behind for the password recovery view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// FindPasswordView.xaml 的交互逻辑
/// </summary>
public partial class FindPasswordView : UserControl
{
    public FindPasswordView()
    {
        InitializeComponent();
    }
}
