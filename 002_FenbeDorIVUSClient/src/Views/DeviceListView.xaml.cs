/*
 * Code-behind for a list control that stops its ListBox from scrolling on wheel input. It
 * re-raises each wheel movement as a bubbling MouseWheel event, so an enclosing scroll container
 * scrolls instead.
 */
using FenbeDor.IVUS.ApiServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// DeviceListView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceListView : UserControl
    {
        public DeviceListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs in the tunnelling Preview phase, before the ListBox's own scroll handling sees the
        /// wheel input.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // 原事件标记为已处理，列表自身不再滚动，只由转发的事件滚动父级
            e.Handled = true;
            var eventArg = sender as Control;
            // The copy carries the same device, timestamp and delta, so a delta of 120 scrolls the
            // parent as one notch would.
            MouseWheelEventArgs mouseEventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            mouseEventArg.RoutedEvent = UIElement.MouseWheelEvent;
            mouseEventArg.Source = sender;
            // Raising MouseWheelEvent on the sender makes it bubble from the list up to its
            // ancestors.
            eventArg.RaiseEvent(mouseEventArg);
        }
    }
}
