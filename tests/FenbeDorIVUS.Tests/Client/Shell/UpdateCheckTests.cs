using Autofac;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using Microsoft.Extensions.Logging;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Shell
{
    /// <summary>
    /// Job 14: the update check at start (the version service answers by the code sent; newest code 2). The latest
    /// version is the About page's check in SettingsTests.
    /// </summary>
    public class UpdateCheckTests : ClientApp
    {
        [Theory]
        [InlineData(2, UpdateStatusEnum.LastVersion)]
        [InlineData(1, UpdateStatusEnum.CanUpdate)]
        [InlineData(0, UpdateStatusEnum.MustUpdate)]
        public async Task Version_service_answers_latest_optional_or_mandatory(int code, UpdateStatusEnum status)
        {
            var answer = await Get<IVersionRepository>().CheckUpdate("app", code, PlatformEnum.PC);
            Assert.Equal((status, "1.0.2"), (answer.Data.Status, answer.Data.Name));
        }

        /// <summary>
        /// An optional update (code 1 sent): without the updater nothing is asked; with it the confirm dialog asks and
        /// declining reports the new version. Accepting starts the updater (Windows) and exits, as declining a
        /// mandatory update does: not run here.
        /// </summary>
        [Theory]
        [InlineData(false, "更新程序异常")]
        [InlineData(true, "最新版本:v1.0.2")]
        public async Task Optional_update_declined_or_updater_missing(bool updater, string message)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update", "ObvodexUpdater.Client.exe");
            if (updater)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, []);
            }
            Windows.OnDialog = _ => false; // 未点按钮就关闭：不更新
            var checker = new UpdateChecker(new SentCode(Get<IVersionRepository>(), 1), Get<ILifetimeScope>(), Get<ILogger<UpdateChecker>>());
            try
            {
                Assert.Equal((true, message), await checker.CheckUpdata());
            }
            finally
            {
                if (updater) Directory.Delete(Path.GetDirectoryName(path), true);
            }
            var dialog = Windows.Last<NotifyWindowViewModel>();
            Assert.Equal(updater ? "检测到新的版本，是否立即更新？" : null, dialog?.Text);
            Assert.Equal(updater, dialog?.MessageType == NotifyWindowType.Confirm);
        }

        /// <summary>Sends a chosen version code to the real version service.</summary>
        private class SentCode(IVersionRepository versions, int code) : IVersionRepository
        {
            public Task<ApiResult<VersionInfo>> CheckUpdate(string appKey, int _, PlatformEnum platform) => versions.CheckUpdate(appKey, code, platform);
            public Task<ApiResult<AppAuthInfo>> CheckAppAuth(string versionNum, string appOem, string appName, string type) => versions.CheckAppAuth(versionNum, appOem, appName, type);
        }
    }
}
