using FenbeDorMixedRealityRTC;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace MixedRealityRTC
{
    /// <summary>
    /// WebRTC 模块：注册与设备的对等连接（RtcOptions 由客户端模块绑定）
    /// </summary>
    public class MixedRealityRTCModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // Transient, but the singleton FenbeDorSignalrSDK takes one instance and keeps it.
            context.Services.AddTransient<DevicePeer>();
        }
    }
}
