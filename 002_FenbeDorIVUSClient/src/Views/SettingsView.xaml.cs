/*
 * Code-behind for the settings page user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// SettingsView.xaml 的交互逻辑
/// </summary>
public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
