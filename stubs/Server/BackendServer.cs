// Stand-in for the backend (a server that commands the devices and the sign-in service): the REST routes
// FenbeDor.IVUS.ApiServices calls and the SignalR hub FenbeDorSignalrSDK connects to, in memory, on 127.0.0.1.
namespace FenbeDor.StubServer;

public static partial class BackendServer
{
    /// <summary>Builds the server; url null takes "Urls" from serversettings.json.</summary>
    public static WebApplication Create(string url = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration.AddJsonFile("serversettings.json", optional: true);
        builder.WebHost.UseUrls(url ?? builder.Configuration["Urls"] ?? "http://127.0.0.1:5080");
        AddApi(builder.Services);
        AddHub(builder.Services);
        var app = builder.Build();
        MapApi(app);
        MapHub(app);
        return app;
    }

    /// <summary>Hosts the server in process on a free loopback port (for tests); BaseUrl(app) tells where.</summary>
    public static async Task<WebApplication> StartInProcessAsync()
    {
        var app = Create("http://127.0.0.1:0");
        await app.StartAsync();
        return app;
    }

    public static string BaseUrl(WebApplication app) => app.Urls.First().TrimEnd('/');

    static partial void AddApi(IServiceCollection services);
    static partial void MapApi(WebApplication app);
    static partial void AddHub(IServiceCollection services);
    static partial void MapHub(WebApplication app);
}
