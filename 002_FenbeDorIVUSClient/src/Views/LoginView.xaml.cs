/*
 * Code-behind for the login window, which derives from CustomWindow. It loads its XAML layout in
 * the constructor and hosts the radio button event handlers.
 */
using FenbeDor.IVUS.Widgets.Controls;
using System.Windows;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// LoginView.xaml 的交互逻辑
/// </summary>
public partial class LoginView : CustomWindow
{
    public LoginView()
    {
        InitializeComponent();
    }

    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
    }

    private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
    {
    }
}
