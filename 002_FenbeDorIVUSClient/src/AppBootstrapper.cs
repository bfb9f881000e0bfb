using Caliburn.Micro;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System;
using System.Diagnostics;
using System.Windows;
using Volo.Abp;
using Serilog.Events;
using Microsoft.Extensions.Logging;
using ObvoDex.IVUS;
using FenbeDor.IVUS.Client.Views;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Volo.Abp.Autofac;
using Microsoft.Win32;
using FenbeDor.IVUS.Widgets;
using System.Windows.Threading;



namespace FenbeDor.IVUS.Client
{
    public class AppBootstrapper : BootstrapperBase
    {
        private const int SW_SHOWNOMAL = 1;
        private IAbpApplicationWithInternalServiceProvider _abpApplication;


        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        /// 从窗口句柄映射到显示内容并激活窗口。
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        private Mutex _mutex;

        public AppBootstrapper() : base(true)
        {
            Initialize();
            Application.DispatcherUnhandledException += Application_DispatcherUnhandledException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

        }

        private void CheckSingletion()
        {
            _mutex = new Mutex(true, "FenbeDorIVUSWpfClient", out var ret);
            if (!ret)
            {
                Process current = Process.GetCurrentProcess();

                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    if (process.Id == current.Id)
                        continue;
                    if ((process.StartTime - current.StartTime).TotalMilliseconds <= 0) //启动时间早于新的实例
                    {
                        process.Kill();
                        Thread.Sleep(500);
                        return;
                    }
                }
            }
        }

        private static void HandleRunningInstance(Process instance)
        {
            // Show window
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNOMAL);
            // Set it to the fron
            SetForegroundWindow(instance.MainWindowHandle);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // 未捕获异常处理方法
            ExceptionHandler((Exception)e.ExceptionObject);
        }

        /// <summary>
        /// 任何线程 任务线程内未捕获异常处理事件
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            //使用这个属性是告诉.NET框架不用再额外处理这个异常了
            e.SetObserved();
            ExceptionHandler(e.Exception.InnerException);
        }

        private void ExceptionHandler(Exception ex)
        {
            Application.Dispatcher.Invoke(delegate
            {
                Serilog.Log.Error("调用堆栈：\n" + ex.StackTrace + "\n\n\n异常信息：\n" + ex.Message);
                MessageBox.Show($"异常信息：\n{ex.Message}");
            });
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            //未处理的异常已处理
            e.Handled = true;
            MessageBox.Show("异常信息：\n" + e.Exception.Message);
            Serilog.Log.Error(e.Exception, "Unhandled exception!");
        }

        private void CreateLogger()
        {
            Serilog.Log.Logger = new LoggerConfiguration()
#if DEBUG
                .MinimumLevel.Debug()
#else
                .MinimumLevel.Information()
#endif
                .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
                .MinimumLevel.Override("RemoteControlClient", LogEventLevel.Information)
                .WriteTo.File("Logs/logs.txt",
                rollingInterval: Serilog.RollingInterval.Day,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                fileSizeLimitBytes: 1024 * 1024 * 1024,//1G
                retainedFileCountLimit: 31
                )
                .CreateLogger();
        }

        private async Task InitAsync()
        {
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    CreateLogger();
                    Serilog.Log.Information("Starting WPF host.");
                    _abpApplication = await AbpApplicationFactory.CreateAsync<FenbeDorIVUSClientModule>(options =>
                    {
                        options.UseAutofac();
                        options.Services.AddLogging(loggingBuilder => loggingBuilder.AddSerilog(dispose: true));
                    });
                    await _abpApplication.InitializeAsync();
                    _isInit = true;
                }
                catch (Exception ex)
                {
                    _isInit = false;
                    Serilog.Log.Fatal(ex, "Host terminated unexpectedly!");
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default).Unwrap();
        }
        bool _isInit = false;
        protected async override void OnStartup(object sender, StartupEventArgs e)
        {
            CheckSingletion();
            await InitAsync();
            if (_isInit)
            {
                await CheckAppAuth();
                await Application.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    Log.Information($"Application==={Thread.CurrentThread.ManagedThreadId}");
                    var loginWindow = _abpApplication?.Services.GetRequiredService<LoginViewModel>();
                    var windowManager = _abpApplication?.Services.GetRequiredService<IWindowManager>();
                    await windowManager?.ShowWindowAsync(loginWindow);
                }));
                await CheckUpdate();
            }
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            if (_abpApplication is not null)
                _abpApplication.Shutdown();
            Log.CloseAndFlush();
        }


        private async Task CheckUpdate()
        {
            var updateChecker = _abpApplication?.Services.GetRequiredService<UpdateChecker>();
            if (updateChecker != null)
                await updateChecker.CheckUpdata();
        }


        /// <summary>
        /// app权限验证
        /// </summary>
        private async Task CheckAppAuth()
        {
            if (Resources.AppOem != "XG")
            {
                var updateChecker = _abpApplication?.Services.GetRequiredService<UpdateChecker>();
                if (updateChecker != null)
                {
                    var result = await updateChecker.CheckAppAuth();
                    if (!result.Item1)
                    {
                        MessageBox.Show("软件无权限!");
                        Environment.Exit(0);
                        return;
                    }
                    FenbeDor.IVUS.Client.Common.AppOemResource.SetResource(result.Item2);
                }
                else
                {
                    FenbeDor.IVUS.Client.Common.AppOemResource.SetResource(false);
                }
            }
            else
                FenbeDor.IVUS.Client.Common.AppOemResource.SetResource(false);
        }
    }
}
