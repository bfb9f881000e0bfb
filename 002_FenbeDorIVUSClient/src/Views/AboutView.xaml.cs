/*
 * Code-behind that only builds this user control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }
}
