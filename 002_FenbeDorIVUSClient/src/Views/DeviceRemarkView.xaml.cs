/*
 * Code-behind for a custom window that only loads its XAML-defined content and holds no logic.
 */
using System.Windows.Controls;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views;

public partial class DeviceRemarkView : CustomWindow
{
    public DeviceRemarkView()
    {
        InitializeComponent();
    }
}
