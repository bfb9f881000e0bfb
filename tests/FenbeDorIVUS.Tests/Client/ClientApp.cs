using Autofac;
using FenbeDor.IVUS.Client;
using FenbeDor.StubServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;

namespace FenbeDorIVUS.Tests.Client
{
    /// <summary>
    /// The client's container built as AppBootstrapper builds it, with the client's appsettings.json pointed at the
    /// backend stand-in hosted in process.
    /// </summary>
    public class ClientApp : IAsyncLifetime
    {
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
                    ["SignalrOptions:HubUrl"] = url + BackendServer.HubPath
                }).Build();
            App = await AbpApplicationFactory.CreateAsync<FenbeDorIVUSClientModule>(options =>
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
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }

        public T Get<T>() => App.ServiceProvider.GetRequiredService<T>();
    }
}
