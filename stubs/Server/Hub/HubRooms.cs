// Stand-in for the backend's room state: the rooms by device serial, in memory.
using System.Collections.Concurrent;

namespace FenbeDor.StubServer;

public class HubRooms : ConcurrentDictionary<string, HubRoom> { }

/// <summary>A device's room: its creator, the client connections in it, whether the device joined, what reached it.</summary>
public class HubRoom(string deviceSno, string creator)
{
    public string DeviceSno { get; } = deviceSno;
    public string Creator { get; } = creator;
    public HashSet<string> Members { get; } = new();
    public bool DeviceIn { get; set; }
    public int HidCommands { get; set; }
    public string Answer { get; set; }
}
