using FenbeDorMixedRealityRTC;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;

namespace FenbeDorSignalr
{
    /// <summary>
    /// 与集线器的 SignalR 连接（单例，同一时间服务一个设备房间）：房间、HID 指令，
    /// 设备视频经 DevicePeer 协商接收
    /// </summary>
    public class FenbeDorSignalrSDK
    {
        private readonly SignalrOptions _options;
        private readonly DevicePeer _peer;
        private HubConnection _connection;
        private IETouchSignalrCloudCallback _callback;
        /// <summary>
        /// volatile so that InRoom and ExitRoomAsync see room changes made by hub handlers on other
        /// threads.
        /// </summary>
        private volatile string _roomSno;

        public FenbeDorSignalrSDK(IOptions<SignalrOptions> options, DevicePeer peer)
        {
            _options = options.Value;
            _peer = peer;
        }

        /// <summary>
        /// 集线器已确认本端在设备房间内
        /// </summary>
        public bool InRoom => _roomSno != null;

        public async Task InitAsync()
        {
            // Create, join, invite and send need this first, because _connection is null before
            // InitAsync and after UnInitAsync.
            _connection = new HubConnectionBuilder().WithUrl(_options.HubUrl).Build();
            // Message names come from nameof, so hub message names must equal the callback member
            // names.
            On<DORESULT>(nameof(IETouchSignalrCloudCallback.ReceiveResultAsync), (c, r) => c.ReceiveResultAsync(r));
            On<DORESULT>(nameof(IETouchSignalrCloudCallback.ReceiveResultCallBack), (c, r) => c.ReceiveResultCallBack(r));
            On<string>(nameof(IETouchSignalrCloudCallback.OnReceiveInviteJoinRoomCallBack), (c, id) => c.OnReceiveInviteJoinRoomCallBack(id));
            On<string>(nameof(IETouchSignalrCloudCallback.OnUserLeaveRoomCallBack), (c, id) => c.OnUserLeaveRoomCallBack(id));
            On<string>(nameof(IETouchSignalrCloudCallback.OnUserJoinRoomCallBack), (c, id) => c.OnUserJoinRoomCallBack(id));
            On<bool>(nameof(IETouchSignalrCloudCallback.OnCreateRoomCallBack), (c, res) => c.OnCreateRoomCallBack(res));
            On<byte[]>(nameof(IETouchSignalrCloudCallback.OnReceiveHidCommandAsync), (c, d) => c.OnReceiveHidCommandAsync(d));
            On<string[]>(nameof(IETouchSignalrCloudCallback.ReceiveGetDeviceListAsync), (c, d) => c.ReceiveGetDeviceListAsync(d));
            On<string[]>(nameof(IETouchSignalrCloudCallback.ReceiveDevicePortAsync), (c, p) => c.ReceiveDevicePortAsync(p));
            On(nameof(IETouchSignalrCloudCallback.ReceiveRebootAsync), c => c.ReceiveRebootAsync());
            On(nameof(IETouchSignalrCloudCallback.ReceiveRestartServerAsync), c => c.ReceiveRestartServerAsync());
            // 进入房间与房间销毁先改 InRoom 再通知
            _connection.On<string>(nameof(IETouchSignalrCloudCallback.OnSelfJoinRoomCallBack), deviceSno =>
            {
                _roomSno = deviceSno;
                Raise(c => c.OnSelfJoinRoomCallBack());
            });
            _connection.On(nameof(IETouchSignalrCloudCallback.OnReceiveDestroyRoomCallBack), async () =>
            {
                _roomSno = null;
                await _peer.ClosePeerAsync();
                Raise(c => c.OnReceiveDestroyRoomCallBack());
            });
            // Offer and ICE handlers are added before StartAsync, so no early messages are lost.
            _peer.Attach(_connection);
            // All handlers are registered before start, so messages sent right after connecting
            // are handled.
            await _connection.StartAsync();
        }

        public async Task UnInitAsync()
        {
            // The peer is closed before the connection is disposed, because the negotiation
            // handlers send over that connection.
            await _peer.ClosePeerAsync();
            _roomSno = null;
            if (_connection != null)
                await _connection.DisposeAsync();
            _connection = null;
        }

        /// <summary>
        /// 后加入的回调替换先前的
        /// </summary>
        public void AddSignalrCallBack(IETouchSignalrCloudCallback callback) => _callback = callback;

        /// <summary>
        /// 只移除仍是当前回调的那个（后打开的画面已替换的不动）
        /// </summary>
        public void RemoveSignalrCallBack(IETouchSignalrCloudCallback callback) => Interlocked.CompareExchange(ref _callback, null, callback);

        public void AddVideoFrameCallBack(IETouchVideoFrameCallback callback) => _peer.SetVideoFrameCallBack(callback);

        /// <summary>
        /// Room results come back through the hub callbacks, not through this task.
        /// </summary>
        public Task CreateRoomAsync(string deviceSno) => _connection.InvokeAsync("CreateRoom", deviceSno);

        public Task JoinRoomAsync(string deviceSno) => _connection.InvokeAsync("JoinRoom", deviceSno);

        public Task InviteDeviceJoinRoomAsync(string deviceSno) => _connection.InvokeAsync("InviteDeviceJoinRoom", deviceSno);

        /// <summary>
        /// 只在本端处于该设备房间时通知集线器（设备离开与关闭画面会各调用一次）
        /// </summary>
        public async Task ExitRoomAsync(string deviceSno)
        {
            // For example, when a device leaves and then the view closes, only the first call
            // reaches the hub.
            if (_roomSno != deviceSno || _connection == null) return;
            // Cleared before the call, so a second call made while this one is in flight also
            // returns early.
            _roomSno = null;
            await _connection.InvokeAsync("ExitRoom", deviceSno);
        }

        public Task ClosePeerAsync() => _peer.ClosePeerAsync();

        /// <summary>
        /// 发往当前房间的设备
        /// </summary>
        public Task SendHidCommandAsync(byte[] command) => _connection.InvokeAsync("SendHidCommand", _roomSno, command);

        private void On(string message, Func<IETouchSignalrCloudCallback, Task> raise) =>
            _connection.On(message, () => Raise(raise));

        private void On<T>(string message, Func<IETouchSignalrCloudCallback, T, Task> raise) =>
            _connection.On<T>(message, arg => Raise(c => raise(c, arg)));

        /// <summary>
        /// 不等待回调完成：回调里会再调用集线器，等待会阻塞连接的接收循环
        /// </summary>
        private void Raise(Func<IETouchSignalrCloudCallback, Task> raise)
        {
            // The callback is copied first, so a concurrent RemoveSignalrCallBack cannot null it
            // between the check and the call.
            var callback = _callback;
            if (callback != null)
                _ = raise(callback);
        }
    }
}
