using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 注册后台接口仓储与本地存储；配置项见 ApiClient.BaseUrlKey、LocalDatabase.DataFolderKey
    /// </summary>
    public class ApiServiceModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            // One shared client, so the Token set after login reaches every transient repository.
            services.AddSingleton<ApiClient>();
            services.AddTransient<IUserRepository, UserRepository>();
            services.AddTransient<IDeviceRepository, DeviceRepository>();
            services.AddTransient<IConduitRepository, ConduitRepository>();
            services.AddTransient<IRemotelyRepository, RemotelyRepository>();
            services.AddTransient<IVersionRepository, VersionRepository>();

            // Singleton so only one LiteDatabase holds the local.db file.
            services.AddSingleton<LocalDatabase>();
            services.AddSingleton<IRecentlyDeviceRepository, RecentlyDeviceRepository>();
            services.AddSingleton<IDeviceRemarkRepository, DeviceRemarkRepository>();
            services.AddSingleton<LocalMeetRecorRepository>();
            // Resolves to the same instance as the concrete registration, so GetLocalMeetRecords
            // and the interface share state.
            services.AddSingleton<ILocalMeetRecorRepository>(sp => sp.GetRequiredService<LocalMeetRecorRepository>());
        }
    }
}
