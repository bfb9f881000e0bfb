using System.Collections.Concurrent;
using FenbeDorSignalr;
using Microsoft.MixedReality.WebRTC;

namespace FenbeDorIVUS.Tests.Signalr
{
    /// <summary>Records the hub and video callbacks by name; WaitAsync polls for one (5 s).</summary>
    public class CallbackRecorder : IETouchSignalrCloudCallback, IETouchVideoFrameCallback
    {
        /// <summary>
        /// Callbacks arrive on SDK threads while WaitAsync enumerates. A ConcurrentQueue allows
        /// both, and each enumeration sees a snapshot.
        /// </summary>
        private readonly ConcurrentQueue<(string Name, object Arg)> _calls = new();

        public async Task<object> WaitAsync(string name, Func<object, bool> match = null)
        {
            // 250 passes with 20 ms between them is about 5 s. The first pass runs at once.
            for (var i = 0; i < 250; i++, await Task.Delay(20))
                foreach (var (n, arg) in _calls)
                    if (n == name && (match == null || match(arg))) return arg;
            throw new TimeoutException(name);
        }

        private Task Rec(string name, object arg = null) { _calls.Enqueue((name, arg)); return Task.CompletedTask; }
        public Task ReceiveResultAsync(DORESULT r) => Rec(nameof(ReceiveResultAsync), r);
        public Task ReceiveResultCallBack(DORESULT r) => Rec(nameof(ReceiveResultCallBack), r);
        public Task OnReceiveDestroyRoomCallBack() => Rec(nameof(OnReceiveDestroyRoomCallBack));
        public Task OnReceiveInviteJoinRoomCallBack(string id) => Rec(nameof(OnReceiveInviteJoinRoomCallBack), id);
        public Task OnUserLeaveRoomCallBack(string id) => Rec(nameof(OnUserLeaveRoomCallBack), id);
        public Task OnUserJoinRoomCallBack(string id) => Rec(nameof(OnUserJoinRoomCallBack), id);
        public Task OnSelfJoinRoomCallBack() => Rec(nameof(OnSelfJoinRoomCallBack));
        public Task OnCreateRoomCallBack(bool res) => Rec(nameof(OnCreateRoomCallBack), res);
        public Task OnReceiveHidCommandAsync(byte[] d) => Rec(nameof(OnReceiveHidCommandAsync), d);
        public Task ReceiveGetDeviceListAsync(string[] d) => Rec(nameof(ReceiveGetDeviceListAsync), d);
        public Task ReceiveRebootAsync() => Rec(nameof(ReceiveRebootAsync));
        public Task ReceiveRestartServerAsync() => Rec(nameof(ReceiveRestartServerAsync));
        public Task ReceiveDevicePortAsync(string[] p) => Rec(nameof(ReceiveDevicePortAsync), p);
        /// <summary>
        /// The video callbacks are synchronous, so the completed task from Rec is dropped.
        /// </summary>
        public void OnFirstVideoFrameReady(string id, I420AVideoFrame f) => Rec(nameof(OnFirstVideoFrameReady), f);
        public void OnI420AVideoFrameReady(string id, I420AVideoFrame f) => Rec(nameof(OnI420AVideoFrameReady), f);
    }
}
