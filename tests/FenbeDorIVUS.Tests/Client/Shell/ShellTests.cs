using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.StubServer;
using FenbeDor.StubServer.Api;
using FenbeDorSignalr;
using ImSDK;
using Microsoft.Extensions.DependencyInjection;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Shell
{
    /// <summary>Job 5: the shell after sign-in, logout, kicked offline.</summary>
    public class ShellTests : ClientApp
    {
        [Fact]
        public async Task Shell_starts_caches_connects_closes_stale_records_and_logs_out()
        {
            // The IM cloud holds a friend of the doctor and a friend request to him.
            ImSdkApi.Uninit();
            ImSdkApi.Init(1, "{}");
            ImSdkApi.Login("shell_applicant", "", null);
            ImSdkApi.AddFriend("{\"Identifier\":\"doctor_1\"}", null);
            ImSdkApi.Login("doctor_1", "", null);
            ImSdkApi.AddFriend("{\"Identifier\":\"shell_friend\"}", null);
            ImSdkApi.Uninit();
            var user = await SignInAsync();
            // Two meetings left by a crash: one the server already ended, one still open.
            var conduit = Get<IConduitRepository>();
            var ended = (await conduit.CreateRoomAsync(1, 11, 7001, 101)).Data.MeetupId.Value;
            await conduit.DestoryRoomAsync(ended);
            var open = (await conduit.CreateRoomAsync(1, 11, 7002, 101)).Data.MeetupId.Value;
            var local = Get<LocalMeetRecorRepository>();
            await local.Add(new LocalMeetRecord(ended, 1, 30));
            await local.Add(new LocalMeetRecord(open, 1, 90));

            var shell = Get<ShellViewModel>();
            await ScreenExtensions.TryActivateAsync(shell);

            Assert.IsType<DeviceListViewModel>(shell.ActiveItem);
            var cache = Get<CacheAccessor>();
            await Until(() => cache.AllFriends.Any(f => f.Idenitifer == "shell_friend") && cache.Iinvites.Any(i => i.Idenitifer == "shell_applicant"));
            // A request of a moment ago shows its time, not the expired mark.
            Assert.NotEqual("已过期", cache.Iinvites.Single(i => i.Idenitifer == "shell_applicant").AddTime);
            await Until(() => local.GetLocalMeetRecords(1).Result.Count == 0);
            var meetup = Server.Services.GetRequiredService<ApiStore>().Meetups.Single(m => m.Id == open);
            Assert.Equal(90, meetup.TotalTime);
            await Get<FenbeDorSignalrSDK>().CreateRoomAsync("shell_room");
            await Until(() => Server.Services.GetRequiredService<HubRooms>().ContainsKey("shell_room"));

            Windows.OnDialog = m => m is LogoutViewModel;
            await shell.ShowLogoutViewAsync();
            Assert.NotNull(Windows.Last<LoginViewModel>());
            // The window closing deactivates the shell; after a logout the process goes on.
            await ((IDeactivate)shell).DeactivateAsync(true);
            Assert.False(shell.IsActive);
            TImSdkService.GetInstance.tIMRelationShipCallabck = null;
        }

        [Fact]
        public async Task A_newer_login_elsewhere_kicks_the_shell_to_login_with_its_toast()
        {
            var toasts = new ToastRecorder(Get<IEventAggregator>());
            var user = await SignInAsync();
            var shell = Get<ShellViewModel>();
            await ScreenExtensions.TryActivateAsync(shell);
            Get<IEventAggregator>().Unsubscribe(shell); // its toasts are WPF windows: the recorder reads them

            ImSdkApi.Login(user.TimIdentifier, "", null); // 同一账号在另一地点登录

            await Until(() => Windows.Last<LoginViewModel>() != null);
            var toast = Assert.Single(toasts.Toasts);
            Assert.Equal(("该账号已在另一地点登录", MessageIcon.Error), (toast.Message, toast.Icon));
            // The shell's window closing deactivates it; the process goes on at the login window.
            await ((IDeactivate)shell).DeactivateAsync(true);
            Assert.False(shell.IsActive);
        }
    }
}
