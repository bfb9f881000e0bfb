/*
 * Code-behind for a custom window that only loads its XAML content.
 */
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views;

public partial class ConnectVerificationView : CustomWindow
{
    public ConnectVerificationView()
    {
        InitializeComponent();
    }
}
