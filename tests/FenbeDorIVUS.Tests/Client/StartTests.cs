using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using Microsoft.Extensions.Options;
using MixedRealityRTC;
using Xunit;

namespace FenbeDorIVUS.Tests.Client
{
    /// <summary>Job 1: the start up to the licence check, which the stand-in refuses.</summary>
    public class StartTests : ClientApp
    {
        [Fact]
        public async Task Container_resolves_the_start_and_the_licence_check_refuses()
        {
            Get<LoginViewModel>(); // 解析不了即抛出
            Assert.Single(Get<IOptions<RtcOptions>>().Value.IceServers); // 配置节只绑定一次
            // Modules are ordered by Index. Adding or reordering a page changes these lists, and
            // so the tab order.
            Assert.Equal(
                new[] { typeof(DeviceListViewModel), typeof(ImproviseRemoteControlViewModel), typeof(RCRecordViewModel), typeof(SettingsViewModel) },
                Get<IEnumerable<IShellModule>>().OrderBy(m => m.Index).Select(m => m.GetType()));
            Assert.Equal(
                new[] { typeof(AccountSettingsViewModel), typeof(BasicSettingsViewModel), typeof(AboutViewModel) },
                Get<IEnumerable<ISettingsModule>>().OrderBy(m => m.Index).Select(m => m.GetType()));

            // The start goes no further: the licence check answers false.
            var (appAuth, _) = await Get<UpdateChecker>().CheckAppAuth();
            Assert.False(appAuth);
        }
    }
}
