using FenbeDorMixedRealityRTC;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace MixedRealityRTC
{
    /// <summary>
    /// WebRTC 模块：绑定 RtcOptions，注册与设备的对等连接
    /// </summary>
    public class MixedRealityRTCModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            Configure<RtcOptions>(context.Services.GetConfiguration().GetSection("RtcOptions"));
            context.Services.AddTransient<DevicePeer>();
        }
    }
}
