// Stand-in for the backend's SignalR hub and for the devices behind it: rooms by device serial; an invited device
// joins at once and offers its video (SDP offer, then one ICE candidate after the answer); HID commands for a room are
// taken by its device and counted; a call that can't be done answers ReceiveResultAsync with a non-zero code.
using Microsoft.AspNetCore.SignalR;

namespace FenbeDor.StubServer;

public class DeviceHub(HubRooms rooms) : Hub
{
    const string DeviceOffer = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\n"
        + "m=video 9 UDP/TLS/RTP/SAVPF 96\r\na=mid:0\r\na=sendonly\r\na=rtpmap:96 H264/90000\r\n";
    const string DeviceCandidate = "candidate:1 1 UDP 2122260223 127.0.0.1 50000 typ host";

    string Me => Context.ConnectionId;

    public async Task CreateRoom(string deviceSno)
    {
        var ok = !string.IsNullOrEmpty(deviceSno);
        if (ok)
            rooms.GetOrAdd(deviceSno, sno => new HubRoom(sno, Me));
        else
            await Clients.Caller.SendAsync("ReceiveResultCallBack", Result(1, "设备序列号为空"));
        await Clients.Caller.SendAsync("OnCreateRoomCallBack", ok);
    }

    public async Task JoinRoom(string deviceSno)
    {
        var room = await RoomAsync(deviceSno, member: false);
        if (room == null) return;
        lock (room) room.Members.Add(Me);
        await Groups.AddToGroupAsync(Me, deviceSno);
        await Clients.OthersInGroup(deviceSno).SendAsync("OnUserJoinRoomCallBack", Me);
        await Clients.Caller.SendAsync("OnSelfJoinRoomCallBack", deviceSno);
    }

    public async Task InviteDeviceJoinRoom(string deviceSno)
    {
        var room = await RoomAsync(deviceSno);
        if (room == null) return;
        await Clients.Caller.SendAsync("OnReceiveInviteJoinRoomCallBack", deviceSno);
        room.DeviceIn = true;
        await Clients.Group(deviceSno).SendAsync("OnUserJoinRoomCallBack", deviceSno);
        await Clients.Caller.SendAsync("ReceiveOffer", deviceSno, DeviceOffer);
    }

    public async Task SendAnswer(string deviceSno, string sdp)
    {
        var room = await RoomAsync(deviceSno);
        if (room == null) return;
        room.Answer = sdp;
        await Clients.Caller.SendAsync("ReceiveIceCandidate", deviceSno, "0", 0, DeviceCandidate);
    }

    /// <summary>The device takes the client's candidate (no media flows in the stand-in).</summary>
    public Task SendIceCandidate(string deviceSno, string sdpMid, int sdpMlineIndex, string candidate) => RoomAsync(deviceSno);

    public async Task SendHidCommand(string deviceSno, byte[] command)
    {
        var room = await RoomAsync(deviceSno);
        if (room == null) return;
        if (!room.DeviceIn || command == null || command.Length == 0)
        {
            await Clients.Caller.SendAsync("ReceiveResultAsync", Result(4, "设备不在房间或指令为空"));
            return;
        }
        lock (room) room.HidCommands++;
    }

    /// <summary>The creator leaving destroys the room for everyone left; anyone else leaving is reported.</summary>
    public async Task ExitRoom(string deviceSno)
    {
        var room = await RoomAsync(deviceSno);
        if (room == null) return;
        string[] left;
        lock (room)
        {
            room.Members.Remove(Me);
            left = room.Members.ToArray();
        }
        await Groups.RemoveFromGroupAsync(Me, deviceSno);
        if (room.Creator != Me)
        {
            await Clients.Group(deviceSno).SendAsync("OnUserLeaveRoomCallBack", Me);
            return;
        }
        rooms.TryRemove(deviceSno, out _);
        await Clients.Group(deviceSno).SendAsync("OnReceiveDestroyRoomCallBack");
        foreach (var member in left)
            await Groups.RemoveFromGroupAsync(member, deviceSno);
    }

    /// <summary>The room, or null after answering why not (unknown room; the caller not in it when member).</summary>
    async Task<HubRoom> RoomAsync(string deviceSno, bool member = true)
    {
        if (!rooms.TryGetValue(deviceSno ?? "", out var room))
            await Clients.Caller.SendAsync("ReceiveResultAsync", Result(2, $"房间 {deviceSno} 不存在"));
        else if (member && !room.Members.Contains(Me))
            await Clients.Caller.SendAsync("ReceiveResultAsync", Result(3, $"不在房间 {deviceSno} 内"));
        else
            return room;
        return null;
    }

    static object Result(int code, string message) => new { code, message };
}
