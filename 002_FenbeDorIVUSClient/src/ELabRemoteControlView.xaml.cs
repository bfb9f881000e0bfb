/*
 * Code-behind for a WPF user control whose only logic is the constructor, which loads the
 * XAML-defined layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// <see cref="ELabRemoteControlView"/>.xaml 的交互逻辑
    /// </summary>
    public partial class ELabRemoteControlView : UserControl
    {
        public ELabRemoteControlView()
        {
            InitializeComponent();
        }
    }
}
