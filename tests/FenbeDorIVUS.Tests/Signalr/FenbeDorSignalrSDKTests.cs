using FenbeDor.StubServer;
using FenbeDorSignalr;
using Microsoft.MixedReality.WebRTC;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;

namespace FenbeDorIVUS.Tests.Signalr
{
    /// <summary>FenbeDorSignalrSDK, built by its ABP module, against the hub hosted in process.</summary>
    public class FenbeDorSignalrSDKTests : IAsyncLifetime
    {
        private WebApplication _server;
        /// <summary>
        /// The room name is unique per test instance so tests never share a hub room. It doubles as
        /// the device id.
        /// </summary>
        private readonly string _sno = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Each test gets its own in-process server and hub.
        /// </summary>
        public async Task InitializeAsync() => _server = await BackendServer.StartInProcessAsync();
        public Task DisposeAsync() => _server.DisposeAsync().AsTask();

        private HubRooms Rooms => _server.Services.GetRequiredService<HubRooms>();

        private async Task<(FenbeDorSignalrSDK Sdk, CallbackRecorder Rec)> ConnectAsync()
        {
            // Each connection builds its own ABP application, configured only with the hub URL of
            // this server.
            var app = await AbpApplicationFactory.CreateAsync<FenbeDorSignalrModule>(o => o.Services.ReplaceConfiguration(
                new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["SignalrOptions:HubUrl"] = BackendServer.BaseUrl(_server) + BackendServer.HubPath
                }).Build()));
            await app.InitializeAsync();
            var sdk = app.ServiceProvider.GetRequiredService<FenbeDorSignalrSDK>();
            var rec = new CallbackRecorder();
            // Registered before InitAsync, so callbacks raised while connecting are recorded too.
            sdk.AddSignalrCallBack(rec);
            sdk.AddVideoFrameCallBack(rec);
            await sdk.InitAsync();
            return (sdk, rec);
        }

        private async Task<(FenbeDorSignalrSDK Sdk, CallbackRecorder Rec)> InRoomAsync()
        {
            var (sdk, rec) = await ConnectAsync();
            await sdk.CreateRoomAsync(_sno);
            // The recorder returns the argument boxed, so it is compared with true as an object.
            Assert.Equal(true, await rec.WaitAsync(nameof(rec.OnCreateRoomCallBack)));
            await sdk.JoinRoomAsync(_sno);
            await sdk.InviteDeviceJoinRoomAsync(_sno);
            // The invited device joins under the room's name.
            await rec.WaitAsync(nameof(rec.OnUserJoinRoomCallBack), id => (string)id == _sno);
            return (sdk, rec);
        }

        [Fact]
        public async Task Session_joins_the_device_negotiates_video_gets_frames_sends_hid_and_exits()
        {
            var (sdk, rec) = await InRoomAsync();
            Assert.True(sdk.InRoom);
            // The hub stores the answer SDP asynchronously. Poll up to 50 × 20 ms, about 1 s,
            // before checking it is recvonly.
            for (var i = 0; i < 50 && Rooms[_sno].Answer == null; i++) await Task.Delay(20);
            Assert.Contains("a=recvonly", Rooms[_sno].Answer);
            var first = (I420AVideoFrame)await rec.WaitAsync(nameof(rec.OnFirstVideoFrameReady));
            Assert.True(first.width > 0 && first.dataY != IntPtr.Zero);
            await rec.WaitAsync(nameof(rec.OnI420AVideoFrameReady));

            await sdk.SendHidCommandAsync(new byte[] { 1, 2, 3 });
            // The hub counts each HID command it relays.
            Assert.Equal(1, Rooms[_sno].HidCommands);

            await sdk.ExitRoomAsync(_sno);
            Assert.False(sdk.InRoom);
            // Exiting as the only creator removes the room from the hub.
            Assert.False(Rooms.ContainsKey(_sno));
        }

        [Fact]
        public async Task Creator_exit_destroys_the_room_for_the_others()
        {
            var (owner, _) = await InRoomAsync();
            // A second client runs the same steps, and creating the existing room still reports
            // true.
            var (other, rec) = await InRoomAsync();
            Assert.True(other.InRoom);

            // The creator leaving destroys the room, and the other client gets the destroy
            // callback and leaves.
            await owner.ExitRoomAsync(_sno);
            await rec.WaitAsync(nameof(rec.OnReceiveDestroyRoomCallBack));
            Assert.False(other.InRoom);
        }
    }
}
