using Microsoft.Extensions.DependencyInjection;
using MixedRealityRTC;
using Volo.Abp.Modularity;

namespace FenbeDorSignalr
{
    /// <summary>
    /// SignalR 模块：绑定 SignalrOptions，注册 FenbeDorSignalrSDK（单例）
    /// </summary>
    [DependsOn(typeof(MixedRealityRTCModule))]
    public class FenbeDorSignalrModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // The section name must match the key in configuration.
            Configure<SignalrOptions>(context.Services.GetConfiguration().GetSection("SignalrOptions"));
            // A single instance means one hub connection and one room for the whole app.
            context.Services.AddSingleton<FenbeDorSignalrSDK>();
        }
    }
}
