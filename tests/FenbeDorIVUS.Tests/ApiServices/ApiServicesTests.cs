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
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public async Task InitializeAsync()
        {
            _server = await BackendServer.StartInProcessAsync();
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ApiOptions:BaseUrl"] = BackendServer.BaseUrl(_server),
                ["ApiOptions:DataFolder"] = _folder,
                ["Abp:Telemetry:IsEnabled"] = "false"
            }).Build();
            _app = await AbpApplicationFactory.CreateAsync<ApiServiceModule>(o => o.Services.ReplaceConfiguration(config));
            await _app.InitializeAsync();
        }

        public async Task DisposeAsync()
        {
            await _app.ShutdownAsync();
            _app.Dispose();
            await _server.DisposeAsync();
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        T Get<T>() => _app.ServiceProvider.GetRequiredService<T>();
        string SentSms => _server.Services.GetRequiredService<ApiStore>().SmsCodes[Phone];
        Task<ApiResult<bool>> Login(string password = "123456") => Get<IUserRepository>().Login(Phone, ApiStore.Sign(password).ToLowerInvariant());

        [Fact]
        public async Task Login_SelfInfo_Sign_Upload_Modify()
        {
            var users = Get<IUserRepository>();
            Assert.Equal("100401", (await users.GetSelfInfo()).StatusCode);
            var wrong = await Login("bad");
            Assert.False(wrong.Data);
            Assert.Equal("密码错误", wrong.StatusMessage);
            Assert.True((await Login()).Data);

            var self = (await users.GetSelfInfo()).Data;
            Assert.Equal(("doctor_1", Phone), (self.TimIdentifier, self.Mobile));
            var sign = await users.GetUserSignAsync(self.TimIdentifier, 1400);
            Assert.True(sign.IsSuccess);
            Assert.Equal(1400, sign.Data.SdkAppId);
            Assert.False((await users.GetUserSignAsync("device_101", 1400)).IsSuccess);

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            await File.WriteAllBytesAsync(file, [1, 2, 3]);
            var url = (await users.UploadFile(UploadModeEnum.Image, file)).Data.Url;
            File.Delete(file);
            Assert.Equal(new byte[] { 1, 2, 3 }, await new HttpClient().GetByteArrayAsync(url));
            var modified = await users.ModifyUserInfo(self.UserId, "李医生", self.UserType, self.DeptId, self.Remark, url);
            Assert.Equal("李医生", modified.Data.NickName);
            Assert.Equal(url, (await users.GetSelfInfo()).Data.Avatar);
        }

        [Fact]
        public async Task Sms_Login_And_ForgetPassword()
        {
            var users = Get<IUserRepository>();
            Assert.Equal("该手机号未注册", (await users.SendSmsCode("13900000000")).StatusMessage);
            Assert.True((await users.SendSmsCode(Phone)).Data);
            Assert.False((await users.LoginBySms(Phone, "000000x")).Data);
            var code = SentSms;
            Assert.True((await users.LoginBySms(Phone, code)).Data);
            Assert.False((await users.LoginBySms(Phone, code)).Data); // 验证码只能用一次

            await users.SendSmsCode(Phone);
            Assert.True((await users.ForgetPassword(Phone, SentSms, ApiStore.Sign("654321"))).IsSuccess);
            Assert.False((await Login()).Data);
            Assert.True((await Login("654321")).Data);
        }

        [Theory]
        [InlineData("100001", "1111", true, true, true)]
        [InlineData("100003", "3333", true, false, true)]
        [InlineData("100002", "0000", true, true, false)]
        [InlineData("999999", "1111", false, false, false)]
        public async Task Devices_Code_Authorisation_Verification(string code, string verifyCode, bool known, bool authed, bool verified)
        {
            await Login();
            var devices = Get<IDeviceRepository>();
            var list = (await devices.GetAuthedDevices(1)).Data.Devices;
            Assert.Equal(["100001", "100002"], list.Select(d => d.Code));
            Assert.Equal("device_101", list[0].User.TimIdentifier);

            Assert.Equal(known, (await devices.CheckDeviceCode(code)).IsSuccess);
            Assert.Equal(authed, (await devices.CheckDeviceAuthed(code)).IsSuccess);
            var pwd = await devices.CheckDevicePwd(code, verifyCode);
            Assert.Equal(verified, pwd.IsSuccess);
            if (verified)
                Assert.Equal(code, (await devices.GetDeviceInfo(pwd.Data.DeviceId)).Data.Code);
        }

        [Fact]
        public async Task Rooms_And_Records()
        {
            await Login();
            var conduit = Get<IConduitRepository>();
            Assert.False((await conduit.CreateRoomAsync(1, 12, 5, 101)).IsSuccess);
            var first = (await conduit.CreateRoomAsync(1, 11, 5, 101)).Data.MeetupId.Value;
            Assert.Equal(first, (await conduit.JoinRoomAsync(5)).Data.MeetupId);
            Assert.True((await conduit.DestoryRoomAsync(first)).IsSuccess);
            Assert.False((await conduit.DestoryRoomAsync(first)).IsSuccess);
            Assert.False((await conduit.JoinRoomAsync(5)).IsSuccess);

            var second = (await conduit.CreateRoomAsync(1, 13, 6, 103)).Data.MeetupId.Value;
            Assert.True((await conduit.CloseErrorMeet(second, 75)).IsSuccess);
            var records = (await conduit.GetConRecordAsync(0, 100)).Data.Items;
            Assert.Equal([(second, 75, "IVUS-3"), (first, 0, "IVUS-1")], records.Select(r => (r.MeetupId, r.TotalTime, r.DeviceName)));
        }

        [Theory]
        [InlineData(0, UpdateStatusEnum.MustUpdate)]
        [InlineData(1, UpdateStatusEnum.CanUpdate)]
        [InlineData(2, UpdateStatusEnum.LastVersion)]
        public async Task Version_Check_And_Licence_Refused(int code, UpdateStatusEnum status)
        {
            var versions = Get<IVersionRepository>();
            var info = await versions.CheckUpdate("key", code, PlatformEnum.PC);
            Assert.Equal((status, "1.0.2"), (info.Data.Status, info.Data.Name));
            var auth = await versions.CheckAppAuth("1.0.0", "FenbeDor", "IVUS", "1");
            Assert.True(auth.IsSuccess);
            Assert.False(auth.Data.AppAuth);
        }

        [Fact]
        public async Task Local_Stores()
        {
            var recent = Get<IRecentlyDeviceRepository>();
            foreach (var (user, device) in new[] { (7L, 1L), (7, 2), (7, 3), (8, 4), (7, 1) })
                await recent.Add(new RecentlyDevice { CurUserId = user, DeviceId = device, User = new User { TimIdentifier = $"d{device}" } });
            Assert.Equal([1L, 3], (await recent.GetRecentlyDevice(7, 2)).Select(d => d.DeviceId.Value));
            Assert.Equal(["d1", "d3", "d2"], (await recent.GetRecentlyDevice(7, 5)).Select(d => d.User.TimIdentifier));

            var remarks = Get<IDeviceRemarkRepository>();
            await remarks.Add(new LocalDeviceRemark { Id = "7|1", UserId = 7, DeviceId = 1, Remark = "a" });
            await remarks.Add(new LocalDeviceRemark { Id = "8|1", UserId = 8, DeviceId = 1, Remark = "b" });
            await remarks.Add(new LocalDeviceRemark { Id = "7|1", UserId = 7, DeviceId = 1, Remark = "c" });
            Assert.Equal("c", Assert.Single(await remarks.GetRemarkList(7)).Remark);

            var meets = Get<ILocalMeetRecorRepository>();
            await meets.Add(new LocalMeetRecord(10, 7, 60));
            await meets.Add(new LocalMeetRecord(10, 7, 120));
            await meets.Add(new LocalMeetRecord(11, 8, 60));
            var store = Get<LocalMeetRecorRepository>();
            Assert.Equal(120, Assert.Single(await store.GetLocalMeetRecords(7)).TotalTime);
            await meets.Delete(10);
            Assert.Empty(await store.GetLocalMeetRecords(7));
        }
    }
}
