/*
 * Wires the client into the ABP module system. It binds two option classes to configuration
 * sections and registers this assembly's AutoMapper maps. It also adds window, event, view-model
 * and shared-service singletons straight to the Autofac container builder.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using MixedRealityRTC;
using Volo.Abp.AutoMapper;
using Volo.Abp.Autofac;
using Volo.Abp.Modularity;
using Volo.Abp.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using FenbeDor.IVUS.NativeLib.KeyboardHook;
using FenbeDor.IVUS.Core;
using System;
using FenbeDorSignalr;
using FenbeDorMixedRealityRTC;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// DependsOn makes ABP configure these modules before this one.
    /// </summary>
    [DependsOn(typeof(AbpAutofacModule), typeof(AbpAutoMapperModule), typeof(ApiServiceModule), typeof(MixedRealityRTCModule), typeof(FenbeDorSignalrModule))]
    public class FenbeDorIVUSClientModule : AbpModule
    {
        public override Task ConfigureServicesAsync(ServiceConfigurationContext context)
        {
            // Each options class is filled from the configuration section of the same name.
            Configure<HidOptions>(context.Services.GetConfiguration().GetSection("HidOptions"));
            Configure<RtcOptions>(context.Services.GetConfiguration().GetSection("RtcOptions"));
            Configure<AbpAutoMapperOptions>(options =>
            {
                options.AddMaps<FenbeDorIVUSClientModule>();
            });

            // Registrations made here go directly into Autofac rather than the Microsoft service
            // collection.
            var builder = context.Services.GetContainerBuilder();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();

            // Several types share IShellModule (and ISettingsModule below). Resolving IEnumerable
            // of the interface yields all of them in registration order, while resolving a single
            // one yields the last registered.
            builder.RegisterType<DeviceListViewModel>().As<IShellModule>().SingleInstance();
            builder.RegisterType<RCRecordViewModel>().As<IShellModule>().SingleInstance();
            builder.RegisterType<ImproviseRemoteControlViewModel>().As<IShellModule>().SingleInstance();

            builder.RegisterType<SettingsViewModel>().As<IShellModule>().SingleInstance();
            builder.RegisterType<AccountSettingsViewModel>().As<ISettingsModule>().SingleInstance();
            builder.RegisterType<AboutViewModel>().As<ISettingsModule>().SingleInstance();
            builder.RegisterType<BasicSettingsViewModel>().As<ISettingsModule>().SingleInstance();

            // These concrete types are shared as one instance each, so every consumer sees the
            // same User and the same Random.
            builder.RegisterType<User>().SingleInstance();
            builder.RegisterType<TimConfig>().SingleInstance();
            builder.RegisterType<Random>().SingleInstance();
            builder.RegisterType<ScreenCapture>().SingleInstance();
            builder.RegisterType<KeyboardHook>().SingleInstance();

            return base.ConfigureServicesAsync(context);
        }
    }
}
