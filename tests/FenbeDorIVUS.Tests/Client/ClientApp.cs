using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Core;
using FenbeDor.IVUS.Core.Helpers;
using FenbeDor.StubServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;
using Xunit;

namespace FenbeDorIVUS.Tests.Client
{
    /// <summary>
    /// The client's container built as AppBootstrapper builds it, with the client's appsettings.json pointed at the
    /// backend stand-in hosted in process.
    /// </summary>
    public class ClientApp : IAsyncLifetime
    {
        /// <summary>Shows nothing: the tests read what the jobs would have shown.</summary>
        public RecordingWindowManager Windows => (RecordingWindowManager)Get<IWindowManager>();

        public WebApplication Server { get; private set; }
        public IAbpApplicationWithInternalServiceProvider App { get; private set; }
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            Server = await BackendServer.StartInProcessAsync();
            var url = BackendServer.BaseUrl(Server);
            var config = new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["ApiOptions:BaseUrl"] = url,
                    ["ApiOptions:DataFolder"] = DataFolder,
                    ["SignalrOptions:HubUrl"] = url + BackendServer.HubPath,
                    ["RtcOptions:IceServers:0"] = "stun:localhost:3478"
                }).Build();
            App = await AbpApplicationFactory.CreateAsync<TestClientModule>(options =>
            {
                options.UseAutofac();
                options.Services.ReplaceConfiguration(config);
                options.Services.AddLogging();
            });
            await App.InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            await App.ShutdownAsync();
            App.Dispose();
            await Server.DisposeAsync();
            // MessageMediator keeps its listeners in a static dictionary: a new program starts with none.
            ((System.Collections.IDictionary)typeof(MessageMediator).GetField("messageDelegateDic",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }

        public T Get<T>() => App.ServiceProvider.GetRequiredService<T>();

        /// <summary>Signs the seeded doctor in through the repositories and fills User and TimConfig, as a login does.</summary>
        public async Task<User> SignInAsync()
        {
            var users = Get<IUserRepository>();
            Assert.True((await users.Login("13800000000", MD5Helper.MakeSign("123456"))).Data);
            var user = Get<User>();
            user.Update((await users.GetSelfInfo()).Data);
            Get<TimConfig>().Update((await users.GetUserSignAsync(user.TimIdentifier, 1400000001)).Data);
            return user;
        }

        /// <summary>Waits for what an async void job or a callback brings about.</summary>
        public static async Task Until(Func<bool> done, int milliseconds = 5000)
        {
            for (var waited = 0; !done(); waited += 20)
            {
                Assert.True(waited < milliseconds, "timed out");
                await Task.Delay(20);
            }
        }
    }

    /// <summary>The client's module with the recording window manager in the WPF one's place.</summary>
    [DependsOn(typeof(FenbeDorIVUSClientModule))]
    public class TestClientModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.GetContainerBuilder().RegisterType<RecordingWindowManager>().As<IWindowManager>().SingleInstance();
        }
    }
}
