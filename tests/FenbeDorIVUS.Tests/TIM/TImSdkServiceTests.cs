using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests
{
    public class TImSdkServiceTests : ITIMLoginCallabck, ITIMProfileCallback
    {
        /// <summary>
        /// Callbacks complete these sources; TrySetResult keeps a repeated callback from throwing.
        /// </summary>
        private readonly TaskCompletionSource<uint> login = new();
        private readonly TaskCompletionSource<(List<UserProfile>, int)> profiles = new();
        private readonly TImSdkService sdk = TImSdkService.GetInstance;

        /// <summary>
        /// The service is a shared singleton, so each test instance rebinds its callbacks to
        /// itself.
        /// </summary>
        public TImSdkServiceTests()
        {
            (sdk.tIMLoginCallabck, sdk.tIMProfileCallback) = (this, this);
        }

        [Fact]
        public async Task ProfileRequest_AfterLogin_HandsBackModule()
        {
            Assert.Equal(0, sdk.InitTImSdk(1400000001).Code);
            sdk.Login("doctor3", "sig");
            // WaitAsync throws TimeoutException if no login callback arrives within five seconds.
            Assert.Equal(0u, await login.Task.WaitAsync(TimeSpan.FromSeconds(5)));

            sdk.TIMProfileGetUserProfileList(new[] { "device7" }, true, 2);

            var (list, module) = await profiles.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // The module value 2 passed with the request must come back unchanged in the callback.
            Assert.Equal((2, "device7"), (module, Assert.Single(list).User_Profile_Identifier));
        }

        void ITIMLoginCallabck.OnTIMLoginCallback(uint code, string desc) => login.TrySetResult(code);
        void ITIMLoginCallabck.OnTIMUserSigExpiredCallback() { }
        void ITIMProfileCallback.GetUserProfileList(List<UserProfile> userProfiles, int module) => profiles.TrySetResult((userProfiles, module));
    }
}
