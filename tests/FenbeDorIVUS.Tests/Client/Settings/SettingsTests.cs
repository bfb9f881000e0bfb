using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using FenbeDor.StubServer;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Settings
{
    /// <summary>Jobs 11 (records) and 12 (settings pages) through the client's own view models.</summary>
    public class SettingsTests : ClientApp
    {
        /// <summary>
        /// Single() fails if a settings page type is registered twice or not at all.
        /// </summary>
        T Page<T>() => Get<IEnumerable<ISettingsModule>>().OfType<T>().Single();

        [Fact]
        public async Task Records_list_shows_closed_assistance_and_reloads_on_each_visit()
        {
            var records = Get<IEnumerable<IShellModule>>().OfType<RCRecordViewModel>().Single();
            await records.ActivateAsync();   // not signed in: the server refuses, the list stays empty
            Assert.Empty(records.DataSource);
            await records.DeactivateAsync(false);

            var user = await SignInAsync();
            var conduit = Get<IConduitRepository>();
            // Creating and at once destroying a room leaves the server exactly one closed record
            // for this user.
            var meetupId = (await conduit.CreateRoomAsync(user.UserId.Value, 11, 4321, 101)).Data.MeetupId.Value;
            Assert.True((await conduit.DestoryRoomAsync(meetupId)).IsSuccess);

            await records.ActivateAsync();
            // The list fills asynchronously after activation, so wait for it rather than asserting
            // at once.
            await ClientApp.Until(() => records.DataSource.Count == 1);
            Assert.Equal((meetupId, 4321L, "100001", false), (records.DataSource[0].MeetupId, records.DataSource[0].RoomId, records.DataSource[0].DeviceCode, records.IsLoading));
            await records.DeactivateAsync(false);
            // Deactivating clears the list, which is why the next visit must reload it.
            Assert.Empty(records.DataSource);

            await Server.StopAsync();   // the server can't be reached: the list stays empty, loading ends
            await records.ActivateAsync();
            Assert.Equal((0, false), (records.DataSource.Count, records.IsLoading));
        }

        [Fact]
        public async Task Account_page_uploads_the_avatar_and_opens_find_password()
        {
            var user = await SignInAsync();
            var settings = Get<IEnumerable<IShellModule>>().OfType<SettingsViewModel>().Single();
            await settings.ActivateAsync();
            var account = Assert.IsType<AccountSettingsViewModel>(settings.ActiveItem);
            Assert.Equal(("张医生", "13800000000"), (account.NickName, account.Mobile));

            var image = Path.Combine(DataFolder, "avatar.png");
            Directory.CreateDirectory(DataFolder);
            File.WriteAllBytes(image, [1, 2, 3]);
            Task upload = null;
            // The dialog hook picks the file and starts the upload inside the dialog. The task is
            // awaited only after the dialog returns, and true means confirmed.
            Windows.OnDialog = vm => { var c = (ChangeAvatarViewModel)vm; c.AvatarPath = image; upload = c.UploadAvatarEvent(); return true; };
            await account.ShowChangeAvatarViewAsync();
            await upload;
            Assert.StartsWith(BackendServer.BaseUrl(Server) + "/files/", account.AvatarUrl);
            // The signed-in user object takes the new URL as well, not only the page.
            Assert.Equal(account.AvatarUrl, user.Avatar);

            await account.ShowFindPasswordViewAsync();
            var find = Assert.IsType<FindPasswordViewModel>(settings.ChangePasswordViewModel);
            find.BackLoginPage(false);
            // BackLoginPage closes the find-password view asynchronously.
            await ClientApp.Until(() => settings.ChangePasswordViewModel == null);
            await settings.DeactivateAsync(false);
        }

        [Fact]
        public async Task Account_page_follows_nickname_changes_only_while_active()
        {
            var account = Page<AccountSettingsViewModel>();
            var mediator = Get<MessageMediator>();
            await account.ActivateAsync();
            await mediator.DispathMessageAsync(MessageEventType.UpdateNickNameEvent, "李医生");
            Assert.Equal("李医生", account.NickName);
            await account.DeactivateAsync(false);
            await mediator.DispathMessageAsync(MessageEventType.UpdateNickNameEvent, "王医生");
            Assert.Equal("李医生", account.NickName);   // the listener left with the page
        }

        [Fact]
        public async Task Basic_page_sets_volumes_and_devices_and_control_settings_in_setting_ini()
        {
            // Starts from no saved settings so the system default is chosen. The finally block
            // deletes the file again so no other test reads these values.
            File.Delete(ConfigPath.INIPath);
            try
            {
                var basic = Page<BasicSettingsViewModel>();
                var trtc = TRTCCloudExtension.Instance;
                await basic.ActivateAsync();
                Assert.Same(basic.SpeakDeivces[0], basic.CurrentSpeak);   // nothing saved: the system default

                (basic.SpeakVolume, basic.MicVolume) = (30, 70);
                basic.SetSepakVolumn();
                basic.SetMicVolume();
                basic.CheckMic(true);
                trtc.onTestMicVolume(35);   // the SDK reports the test level
                // The test level 35 reported by the SDK shows on the page as 4.
                Assert.Equal((30, 70, 4), (trtc.GetPlayVolume(), trtc.GetInputVolume(), basic.MicTestVolume));
                basic.CheckMic(false);

                // the machine's list may be empty here: a device as the list would give it
                basic.CurrentSpeak = new TIMDevice { Name = "USB", DeviceId = "hw:1,0" };
                basic.SetSpeakDevice();
                Assert.Equal("hw:1,0", trtc.GetCurrentAudioDevice(0, out _));
                Assert.Equal("hw:1,0", INIHelper.Read(ConfigPath.INI_Section, ConfigPath.INI_Audio_Speak, ConfigPath.INIPath));
                await basic.DeactivateAsync(false);
                await basic.ActivateAsync();
                Assert.Null(basic.CurrentSpeak);   // the saved device is not plugged in: no selection
                basic.SetSpeakDevice();   // the list closed with no choice: the saved device stays
                Assert.Equal("hw:1,0", INIHelper.Read(ConfigPath.INI_Section, ConfigPath.INI_Audio_Speak, ConfigPath.INIPath));
                await basic.DeactivateAsync(false);

                var shown = new List<string>();
                Windows.OnDialog = vm =>
                {
                    var c = (ControlSettingViewModel)vm;
                    ((IViewAware)c).AttachView(new object());   // the view loads: values read
                    shown.Add(c.X);
                    (c.X, c.Y, c.Wheel, c.TimeInterval) = ("2", "3", "4", "50");
                    c.Confirm();
                    return true;
                };
                // Opened twice: the first dialog shows the appsettings value, and its confirm
                // saves "2" for the second to read.
                await basic.ShowModifyControlSetting();
                await basic.ShowModifyControlSetting();
                Assert.Equal(new[] { "1", "2" }, shown);   // appsettings' RateX first, then the file's
                Assert.Equal("50", INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_TimeInterval, ConfigPath.INIPath));
            }
            finally
            {
                File.Delete(ConfigPath.INIPath);
            }
        }

        [Fact]
        public async Task About_page_shows_the_version_and_checks_for_update()
        {
            var about = Page<AboutViewModel>();
            Assert.Equal("1.0.2", about.VersionNum);
            about.CheckVersion();
            await ClientApp.Until(() => about.HasChecked);
            // Already on the latest version: only the text changes, and no dialog is shown.
            Assert.Equal("此版本已是最新版本", about.NewVersion);
            Assert.Empty(Windows.Shown);
        }
    }
}
