// Stand-in for the backend's SignalR hub (rooms by device serial, the device's side of the video negotiation):
// registers the room store and maps DeviceHub at /signalr.
namespace FenbeDor.StubServer;

public static partial class BackendServer
{
    public const string HubPath = "/signalr";

    static partial void AddHub(IServiceCollection services)
    {
        services.AddSignalR();
        services.AddSingleton<HubRooms>();
    }

    static partial void MapHub(WebApplication app) => app.MapHub<DeviceHub>(HubPath);
}
