using System.Windows;

namespace FenbeDor.IVUS.Widgets.Controls
{
    /// <summary>
    /// 各视图窗口的基类
    /// </summary>
    public class CustomWindow : Window
    {
    }
}
