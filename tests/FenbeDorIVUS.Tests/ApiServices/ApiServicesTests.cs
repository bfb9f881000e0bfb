using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Core;
using FenbeDor.StubServer;
using FenbeDor.StubServer.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Xunit;

namespace FenbeDorIVUS.Tests.ApiServices
{
    /// <summary>ApiServiceModule's repositories against the backend stand-in hosted in process.</summary>
    public class ApiServicesTests : IAsyncLifetime
    {
        const string Phone = "13800000000";
        WebApplication _server;
        IAbpApplicationWithInternalServiceProvider _app;
        /// <summary>
        /// A fresh folder per test instance keeps the local stores of one test out of another.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            // The server starts first: it binds port 0, and BaseUrl only knows the real port once
            // it has started.
            _server = await BackendServer.StartInProcessAsync();
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ApiOptions:BaseUrl"] = BackendServer.BaseUrl(_server),
                ["ApiOptions:DataFolder"] = _folder,
                ["Abp:Telemetry:IsEnabled"] = "false"
            }).Build();
            // The module reads these in-memory values in place of any settings file.
            _app = await AbpApplicationFactory.CreateAsync<ApiServiceModule>(o => o.Services.ReplaceConfiguration(config));
            await _app.InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            await _app.ShutdownAsync();
            _app.Dispose();
            await _server.DisposeAsync();
            // The folder goes last, after the app that writes into it has shut down.
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        T Get<T>() => _app.ServiceProvider.GetRequiredService<T>();
        /// <summary>
        /// Throws when no code was sent to Phone, so SendSmsCode must run before this is read.
        /// </summary>
        string SentSms => _server.Services.GetRequiredService<ApiStore>().SmsCodes[Phone];
        /// <summary>
        /// Login sends the signed password lowercased.
        /// </summary>
        Task<ApiResult<bool>> Login(string password = "123456") => Get<IUserRepository>().Login(Phone, ApiStore.Sign(password).ToLowerInvariant());

        // The client's tests reach the other repository calls; these three no client job reaches on Linux.
        [Fact]
        public async Task ForgetPassword_resets_it_with_the_sent_code()
        {
            var users = Get<IUserRepository>();
            Assert.True((await users.SendSmsCode(Phone)).Data);
            Assert.True((await users.ForgetPassword(Phone, SentSms, ApiStore.Sign("654321"))).IsSuccess);
            // After the reset, the old password no longer signs in.
            Assert.False((await Login()).Data);
            Assert.True((await Login("654321")).Data);
        }

        [Fact]
        public async Task A_verified_device_is_fetched_and_its_room_joined()
        {
            await Login();
            var devices = Get<IDeviceRepository>();
            var pwd = await devices.CheckDevicePwd("100003", "3333");
            Assert.Equal("100003", (await devices.GetDeviceInfo(pwd.Data.DeviceId)).Data.Code);

            var conduit = Get<IConduitRepository>();
            // Joining with the same 5 passed at creation gives back that meetup.
            var meetup = (await conduit.CreateRoomAsync(1, 13, 5, pwd.Data.DeviceId)).Data.MeetupId;
            Assert.Equal(meetup, (await conduit.JoinRoomAsync(5)).Data.MeetupId);
        }

        [Fact]
        public async Task Local_Stores()
        {
            var recent = Get<IRecentlyDeviceRepository>();
            // User 7 adds devices 1, 2, 3, then 1 again; user 8's device 4 never shows for 7.
            foreach (var (user, device) in new[] { (7L, 1L), (7, 2), (7, 3), (8, 4), (7, 1) })
                await recent.Add(new RecentlyDevice { CurUserId = user, DeviceId = device, User = new User { TimIdentifier = $"d{device}" } });
            // Newest first with a limit: the re-added 1 leads, then 3; 2 falls past the limit of
            // 2.
            Assert.Equal([1L, 3], (await recent.GetRecentlyDevice(7, 2)).Select(d => d.DeviceId.Value));
            // Re-adding 1 moves it rather than repeating it: d1, d3, d2.
            Assert.Equal(["d1", "d3", "d2"], (await recent.GetRecentlyDevice(7, 5)).Select(d => d.User.TimIdentifier));

            var remarks = Get<IDeviceRemarkRepository>();
            await remarks.Add(new LocalDeviceRemark { Id = "7|1", UserId = 7, DeviceId = 1, Remark = "a" });
            await remarks.Add(new LocalDeviceRemark { Id = "8|1", UserId = 8, DeviceId = 1, Remark = "b" });
            // The same Id replaces the remark, so user 7 has one, "c"; user 8's stays apart.
            await remarks.Add(new LocalDeviceRemark { Id = "7|1", UserId = 7, DeviceId = 1, Remark = "c" });
            Assert.Equal("c", Assert.Single(await remarks.GetRemarkList(7)).Remark);

            var meets = Get<ILocalMeetRecorRepository>();
            await meets.Add(new LocalMeetRecord(10, 7, 60));
            await meets.Add(new LocalMeetRecord(10, 7, 120));
            await meets.Add(new LocalMeetRecord(11, 8, 60));
            var store = Get<LocalMeetRecorRepository>();
            // The second record with 10 replaces the first: 120, neither 60 nor 180.
            Assert.Equal(120, Assert.Single(await store.GetLocalMeetRecords(7)).TotalTime);
            await meets.Delete(10);
            Assert.Empty(await store.GetLocalMeetRecords(7));
        }
    }
}
