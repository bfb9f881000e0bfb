using FenbeDor.IVUS.Client.Views;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Devices
{
    /// <summary>Job 8: opening a session by device code.</summary>
    public class DeviceCodeTests : DevicesApp
    {
        // Open resolves RemoteControlViewModel, whose GridLength field needs PresentationFramework: on Linux the job
        // is followed through the code check and the verification dialog only.
        [Fact]
        public async Task A_known_code_passes_the_check_and_its_verification_code_gives_the_device()
        {
            var module = await SignedInModuleAsync<ImproviseRemoteControlViewModel>();
            module.DeviceCode = "100003";
            AnswerVerification("3333");
            await Assert.ThrowsAsync<FileNotFoundException>(module.Submit);
            Assert.Empty(Toasts);
            Assert.Equal(103, Windows.Last<ConnectVerificationViewModel>().DeviceId);
        }

        [Theory]
        [InlineData(null, false, "设备码不存在")]
        [InlineData("100003", true, "校验失败，请重试")]
        public async Task An_empty_code_or_a_wrong_verification_code_opens_nothing(string code, bool asked, string toast)
        {
            var module = await SignedInModuleAsync<ImproviseRemoteControlViewModel>();
            module.DeviceCode = code;
            AnswerVerification("0000");
            await module.Submit();
            Assert.Equal(toast, Assert.Single(Toasts));
            Assert.Equal(asked, Windows.Shown.Count == 1);
        }
    }
}
