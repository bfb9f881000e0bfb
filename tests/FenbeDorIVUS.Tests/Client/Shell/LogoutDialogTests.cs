using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.StubServer;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Shell
{
    /// <summary>Job 13: nickname and avatar edited in the logout dialog.</summary>
    public class LogoutDialogTests : ClientApp
    {
        [Fact]
        public async Task Nickname_and_avatar_are_saved_from_the_logout_dialog()
        {
            var user = await SignInAsync();
            string broadcast = null;
            // Records the nickname broadcast through the mediator.
            MessageMediator.Act<string> onNickName = name => Task.FromResult(broadcast = name);
            Get<MessageMediator>().AddListener(MessageEventType.UpdateNickNameEvent, onNickName);
            var dialog = Get<LogoutViewModel>();
            await ScreenExtensions.TryActivateAsync(dialog);

            // The first call enters edit mode, and the second saves the typed name and leaves edit
            // mode.
            await dialog.SaveOrEditAsync();
            dialog.NickName = "李医生";
            await dialog.SaveOrEditAsync();
            // Removed before asserting, so a later broadcast cannot change what was recorded.
            Get<MessageMediator>().RemoveListener(MessageEventType.UpdateNickNameEvent, onNickName);

            Assert.Equal(("李医生", "李医生", false), (user.NickName, broadcast, dialog.IsInEdit));
            await dialog.ShowChangeAvatarViewAsync();
            var change = Windows.Last<ChangeAvatarViewModel>();
            // What SelectAvatarEvent's file dialog (Windows Forms) would pick.
            Directory.CreateDirectory(DataFolder);
            change.AvatarPath = Path.Combine(DataFolder, "avatar.png");
            // The bytes open like a PNG signature; the upload only needs the file to exist.
            await File.WriteAllBytesAsync(change.AvatarPath, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            await change.UploadAvatarEvent();

            Assert.StartsWith(BackendServer.BaseUrl(Server) + "/files/", dialog.AvatarUrl);
            var saved = (await Get<IUserRepository>().GetSelfInfo()).Data;
            Assert.Equal(("李医生", dialog.AvatarUrl, dialog.AvatarUrl), (saved.NickName, saved.Avatar, user.Avatar));
        }

        /// <summary>Leaving edit mode with an empty name sends nothing; a refused save toasts; both show the kept name.</summary>
        [Theory]
        [InlineData("", null, null)]
        [InlineData("李医生", "expired", "未登录或登录已过期")]
        public async Task A_name_not_saved_is_dropped(string typed, string token, string toast)
        {
            var user = await SignInAsync();
            var toasts = new ToastRecorder(Get<IEventAggregator>());
            var dialog = Get<LogoutViewModel>();
            await ScreenExtensions.TryActivateAsync(dialog);
            await dialog.SaveOrEditAsync();
            dialog.NickName = typed;
            // A null token keeps the signed-in one, so the empty name is dropped locally.
            // "expired" makes the server refuse the save.
            Get<ApiClient>().Token = token ?? Get<ApiClient>().Token;

            await dialog.SaveOrEditAsync();

            // In both cases the dialog goes back to the kept name and leaves edit mode.
            Assert.Equal(("张医生", "张医生", false), (dialog.NickName, user.NickName, dialog.IsInEdit));
            // No toast for the empty name; exactly one for the refused save.
            Assert.Equal(toast, toasts.Toasts.SingleOrDefault()?.Message);
        }
    }
}
