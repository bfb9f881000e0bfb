/*
 * Code-behind for the avatar change window, a CustomWindow whose layout is loaded by
 * InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using FenbeDor.IVUS.Widgets.Controls;

namespace FenbeDor.IVUS.Client.Views;

public partial class ChangeAvatarView : CustomWindow
{
    public ChangeAvatarView()
    {
        InitializeComponent();
    }
}
