/*
 * Asks the version repository whether a newer build exists, confirms with the user through a modal
 * dialog, and hands over to an external updater process before exiting. A second method reads
 * licence and logo rights. Failures in the update check are logged and reported as (false,
 * message). Outcomes that need no action return true with a user-facing message.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Core;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 软件版本更新检查
    /// </summary>
    public class UpdateChecker : ISingletonDependency
    {
        private readonly IVersionRepository _versionRepository;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly ILogger<UpdateChecker> _logger;

        private const string _updaterExeName = "ObvodexUpdater.Client.exe";

        public UpdateChecker(IVersionRepository versionRepository, ILifetimeScope lifetimeScope, ILogger<UpdateChecker> logger)
        {
            _versionRepository = versionRepository;
            _lifetimeScope = lifetimeScope;
            _logger = logger;
        }

        public async Task<(bool ok, string message)> CheckUpdata()
        {
            // Any exception in this block, including int.Parse on a non-numeric Resources.Code, is
            // logged and returned as (false, message).
            try
            {
                //调接口获取最新版本信息
                var verResult = await _versionRepository.CheckUpdate(Resources.AppKey, int.Parse(Resources.Code), PlatformEnum.PC);
                if (!verResult.IsSuccess)
                {
                    return (false, "检查更新失败");
                }
                var verInfo = verResult.Data;
                //检测版本信息
                if (verInfo.Status == UpdateStatusEnum.LastVersion)
                {
                    return (true, "此版本已是最新版本");
                }
                //1.更新程序是否存在
                var updaterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", _updaterExeName);
                // A missing updater still returns ok = true, so callers that check only the flag
                // treat it like a completed check.
                if (!File.Exists(updaterPath))
                {
                    return (true, "更新程序异常");
                }

                // The window manager and dialog are resolved from the lifetime scope on each call.
                // The dialog is set up by Confirm, shown modally, and only then is MessageResult
                // read.
                var windowManager = _lifetimeScope.Resolve<IWindowManager>();
                var dialog = _lifetimeScope.Resolve<NotifyWindowViewModel>();

                //2.检测到新的版本
                dialog.Confirm($"检测到新的版本，是否立即更新？");
                await windowManager.ShowDialogAsync(dialog);

                if (dialog.MessageResult != NotifyWindowResult.OK)
                {
                    // Declining a mandatory update ends the process; declining an optional one
                    // returns the new version name.
                    if (verInfo.Status == UpdateStatusEnum.MustUpdate)
                        Environment.Exit(0);

                    return (true, "最新版本:v" + verInfo.Name);
                }

                //3.开始更新
                Process.Start(new ProcessStartInfo()
                {
                    FileName = updaterPath,
                    UseShellExecute = true,
                    Verb = "runas",
                    ArgumentList =
                    {
                        "elabupdate",
                        "FenbeDor",
                        $"{verInfo.Name}",
                        $"{Resources.VersionNum}",
                        $"{verInfo.DownloadUrl}",
                        $"{verInfo.Content}"
                    }
                });
                // The runas verb with UseShellExecute requests elevation. If the user refuses the
                // prompt, Process.Start throws and the catch reports failure; otherwise the app
                // exits so the updater can run, and the return below is never reached.
                Environment.Exit(0);
                return (true, "此版本已是最新版本");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"检查更新失败");
                return (false, $"检查更新失败");
            }
        }
        /// <summary>
        /// 正版授权检查
        /// </summary>
        /// <returns>软件本身授权状态，是否有更换logo的权限</returns>
        public async Task<(bool, bool)> CheckAppAuth()
        {
            var result = await _versionRepository.CheckAppAuth(Resources.VersionNum, Resources.AppOem, Resources.AppName, "1");
            // A null or failed response is read as licensed with no logo permission, (true,
            // false). Exceptions from the repository are not caught here.
            if (result != null && result.IsSuccess)
            {
                return (result.Data.AppAuth, result.Data.LogoAuth);
            }
            return (true, false);
        }

    }
}
