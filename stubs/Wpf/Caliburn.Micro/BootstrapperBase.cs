// Stand-in for Caliburn.Micro's WPF part: the bootstrapper that ties the application's start and exit to the program.
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// 启动器：Initialize 后 Execute 等在 UI 线程的调度器上执行，应用的 Startup/Exit 转到 OnStartup/OnExit
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        /// <summary>
        /// 当前应用（useApplication 为 false 时为 null）
        /// </summary>
        protected Application Application { get; private set; }

        public void Initialize()
        {
            PlatformProvider.Current = new WpfPlatformProvider(Dispatcher.CurrentDispatcher);
            if (!_useApplication)
                return;
            Application = Application.Current;
            Application.Startup += OnStartup;
            Application.Exit += OnExit;
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }
    }
}
