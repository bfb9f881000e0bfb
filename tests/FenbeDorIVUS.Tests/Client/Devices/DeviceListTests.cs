using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using FenbeDor.StubServer.Api;
using ImSDK;
using Microsoft.Extensions.DependencyInjection;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Devices
{
    /// <summary>Jobs 6 and 7: the device list, and opening a session from it or from the recents.</summary>
    public class DeviceListTests : DevicesApp
    {
        /// <summary>Remarks on 101 and 103, recents 101 (old name) and 103 (not authorised), then the list shown.</summary>
        async Task<DeviceListViewModel> ShowListAsync()
        {
            var list = await SignedInModuleAsync<DeviceListViewModel>();
            await Get<IDeviceRemarkRepository>().Add(new LocalDeviceRemark { Id = "1|101", UserId = 1, DeviceId = 101, Remark = "一号导管室" });
            await Get<IDeviceRemarkRepository>().Add(new LocalDeviceRemark { Id = "1|103", UserId = 1, DeviceId = 103, Remark = "三号" });
            await Get<IRecentlyDeviceRepository>().Add(new RecentlyDevice { DeviceId = 103, Name = "IVUS-3", Code = "100003", VertifyCode = "3333", CurUserId = 1 });
            // 101 is stored under an old name; the list shows the server's name IVUS-1 in its
            // place.
            await Get<IRecentlyDeviceRepository>().Add(new RecentlyDevice { DeviceId = 101, Name = "旧名", Code = "100001", CurUserId = 1 });
            await ScreenExtensions.TryActivateAsync(list);
            return list;
        }

        /// <summary>
        /// Each entry reads code:name:remark:IsAuthed and is sorted, so list order doesn't matter.
        /// IsAuthed is empty for a plain DeviceModel.
        /// </summary>
        static string[] Shown(IEnumerable<DeviceModel> devices) =>
            devices.Select(d => $"{d.Code}:{d.Name}:{d.LocalRemark}:{(d as RecentlyDevice)?.IsAuthed}").OrderBy(s => s).ToArray();

        [Fact]
        public async Task Device_list_loads_searches_refreshes_edits_remarks_and_shows_the_apply_tip()
        {
            var list = await ShowListAsync();
            Assert.Equal(new[] { "100001:IVUS-1:一号导管室:", "100002:IVUS-2::" }, Shown(list.DataSource));
            Assert.Equal(new[] { "100001:IVUS-1:一号导管室:True", "100003:IVUS-3:三号:False" }, Shown(list.RecentlySource));

            var store = Server.Services.GetRequiredService<ApiStore>();
            // Devices[2] is replaced with a copy authorised for user 1. After the refresh the list
            // holds three devices and every recent counts as authorised.
            store.Devices[2] = store.Devices[2] with { AuthedUserId = 1 };
            await list.RefreshAllData();
            Assert.Equal(3, list.DataSource.Count);
            Assert.All(list.RecentlySource, d => Assert.True(d.IsAuthed));
            Assert.Contains("已刷新", Toasts);

            list.InputSearchKey = "三号";
            // The search applies asynchronously, so the test waits for the filtered count.
            await Until(() => list.DataSource.Count == 1);
            Assert.Equal("100003", Assert.Single(list.RecentlySource).Code);

            // The dialog is answered as the user would answer it. DataSource[0] is the single
            // device the search left.
            Windows.OnDialog = m => { ((DeviceRemarkViewModel)m).Remark = "备用"; ((DeviceRemarkViewModel)m).Submit(); return true; };
            await list.ModifyDeviceRemark(list.DataSource[0]);
            Assert.Equal("备用", (await Get<IDeviceRemarkRepository>().GetRemarkList(1)).Single(r => r.DeviceId == 103).Remark);

            // A pending friend request arriving through the IM worker raises the apply tip
            // asynchronously.
            Get<TimMessageWorkerThread>().OnProcessFriendChangeElem(new Message(),
                new FriendChangeElem { Friend_Change_Elem_Change_Type = TIMFriendChangeType.TIMFriendPendencyAdd });
            await Until(() => list.IsShowApplyDeviceTip);
            await ScreenExtensions.TryDeactivateAsync(list, true);
        }

        [Theory]
        [InlineData("IVUS-2", "100002", "")]
        [InlineData("100001", "100001", "100001")]
        public async Task Search_matches_name_code_or_local_remark_in_both_lists(string key, string devices, string recents)
        {
            var list = await ShowListAsync();
            list.InputSearchKey = key;
            // Every key leaves at most one of the two listed devices. Waiting for fewer than 2
            // waits for the filter to apply.
            await Until(() => list.DataSource.Count < 2);
            Assert.Equal(devices, string.Join(",", list.DataSource.Select(d => d.Code)));
            Assert.Equal(recents, string.Join(",", list.RecentlySource.Select(d => d.Code)));
            await ScreenExtensions.TryDeactivateAsync(list, true);
        }

        [Theory]
        [InlineData(30, true)]
        [InlineData(31, false)]
        public async Task A_remark_of_up_to_30_characters_is_kept(int length, bool kept)
        {
            var list = await ShowListAsync();
            var remark = new string('备', length);
            Windows.OnDialog = m =>
            {
                var dialog = (DeviceRemarkViewModel)m;
                dialog.Remark = remark;
                dialog.Submit();
                // Cancel closes a refused dialog, and false tells ModifyDeviceRemark that nothing
                // was saved.
                if (dialog.ShowError) dialog.Cancel();
                return !dialog.ShowError;
            };
            await list.ModifyDeviceRemark(list.DataSource[1]);
            // The refresh reloads remarks from the repository, so LocalRemark shows only what was
            // stored.
            await list.RefreshAllData();
            Assert.Equal(kept ? remark : null, list.DataSource[1].LocalRemark);
            await ScreenExtensions.TryDeactivateAsync(list, true);
        }

        // OpenRemoteControl(model, MouseButtonEventArgs) takes a WPF type, so its steps are called as the double
        // click does; Open itself resolves RemoteControlViewModel (a GridLength field: PresentationFramework) and
        // can't run on Linux.
        [Fact]
        public async Task Opening_a_listed_device_validates_it_and_befriends_the_device_user_first()
        {
            var list = await ShowListAsync();
            var device = list.DataSource.Single(d => d.Code == "100001");
            Assert.True(await Step<bool>(list, "ValidateDevice", device));

            var im = TImSdkService.GetInstance;
            // The IM SDK is process-wide, so it is logged out and uninitialised in finally; the
            // next test finds it clean.
            Assert.Equal(0, im.InitTImSdk(1400000001).Code);
            im.Login("devices_tests", "sig");
            try
            {
                // A device user who is not yet a friend returns false and gets a friend request.
                // The friend list then holds device_101.
                Assert.False(await Step<bool>(list, "BeforeOpenRemoteControl", device.User.TimIdentifier));
                var friends = new TaskCompletionSource<string>();
                ImSdkApi.GetFriendList((code, desc, json) => friends.SetResult(json));
                Assert.Contains("\"device_101\"", await friends.Task);

                // Once the device user is among the cached friends, the step lets the session
                // open.
                Get<CacheAccessor>().AllFriends.Add(new UserProfileInfoEntity { Idenitifer = "device_102" });
                Assert.True(await Step<bool>(list, "BeforeOpenRemoteControl", "device_102"));
            }
            finally
            {
                im.TIMLogout();
                im.UnInitTImSdk();
                await ScreenExtensions.TryDeactivateAsync(list, true);
            }
        }

        [Theory]
        [InlineData(false, false, "", null, false, false, "设备码不可为空")]
        [InlineData(false, false, "100003", null, false, false, "您没有该设备的授权")]
        [InlineData(true, true, "100002", null, false, true, null)]
        [InlineData(true, false, "999999", null, false, false, "设备码不存在")]
        [InlineData(true, false, "100003", "3333", true, true, null)]
        [InlineData(true, false, "100003", "0000", true, false, "校验失败，请重试")]
        public async Task Only_authorised_or_verified_devices_open(bool recent, bool authed, string code, string vertifyCode, bool asked, bool opens, string toast)
        {
            var list = await SignedInModuleAsync<DeviceListViewModel>();
            // The dialog keeps the code it shows, so whether a device opens depends on the
            // recent's own VertifyCode, "3333" or "0000".
            AnswerVerification();
            DeviceModel device = recent ? new RecentlyDevice { Code = code, IsAuthed = authed, VertifyCode = vertifyCode } : new DeviceModel { Code = code };
            Assert.Equal(opens, await Step<bool>(list, "ValidateDevice", device));
            Assert.Equal(toast, Toasts.SingleOrDefault());
            Assert.Equal(asked ? code : null, Windows.Last<ConnectVerificationViewModel>()?.DeviceCode);
        }
    }
}
