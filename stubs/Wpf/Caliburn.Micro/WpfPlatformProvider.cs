// Stand-in for Caliburn.Micro's WPF part: the platform provider that runs on the WPF dispatcher and closes windows.
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// WPF 平台：UI 线程调度、视图加载回调、关闭视图所在窗口
    /// </summary>
    internal class WpfPlatformProvider : IPlatformProvider
    {
        /// <summary>
        /// 正以 ShowDialog 显示的窗口（只有它们可设 DialogResult）
        /// </summary>
        internal static readonly HashSet<Window> Dialogs = new();

        private readonly Dispatcher _dispatcher;

        public WpfPlatformProvider(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) =>
            _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action);
        }

        /// <summary>
        /// 附加到视图模型的总是视图本身（包它的窗口不附加），所以原样返回
        /// </summary>
        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            var element = (FrameworkElement)view;
            if (element.IsLoaded)
            {
                handler(view);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(view);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            var element = (FrameworkElement)view;
            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(view);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// 关闭视图所在的窗口；对话框且给了结果时设 DialogResult（ShowDialog 即返回该结果）
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult) => _ =>
        {
            foreach (var window in views.OfType<DependencyObject>().Select(v => v as Window ?? Window.GetWindow(v)).Where(w => w != null).ToList())
            {
                if (dialogResult != null && Dialogs.Contains(window))
                    window.DialogResult = dialogResult;
                else
                    window.Close();
            }
            return Task.CompletedTask;
        };
    }
}
