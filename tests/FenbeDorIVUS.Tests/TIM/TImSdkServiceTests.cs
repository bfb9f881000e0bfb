using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests
{
    public class TImSdkServiceTests : ITIMLoginCallabck, ITIMsgCallback, ITIMProfileCallback
    {
        private readonly TaskCompletionSource<uint> login = new();
        private readonly TaskCompletionSource<List<Message>> received = new();
        private readonly TaskCompletionSource<(List<UserProfile>, int)> profiles = new();
        private readonly TImSdkService sdk = TImSdkService.GetInstance;

        public TImSdkServiceTests()
        {
            (sdk.tIMLoginCallabck, sdk.tIMsgCallback, sdk.tIMProfileCallback) = (this, this, this);
        }

        private async Task LoginAsync(string identifier)
        {
            Assert.Equal(0, sdk.InitTImSdk(1400000001).Code);
            sdk.Login(identifier, "sig");
            Assert.Equal(0u, await login.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task InitAndLogin_ReachLoginCallbackWithCode0()
        {
            await LoginAsync("doctor1");
        }

        [Fact]
        public async Task ConsultationSentToLoggedInIdentifier_ComesBackAsCustomMessage()
        {
            await LoginAsync("doctor2");
            var info = new CustomConsultationInfo { Call_Id = "c1", Call_Type = CallType.VideoCall, Call_Status = CallStatus.DIALING, inviteList = new[] { "doctor2" }, Room_Id = 42, VideoId = new long[] { 9 } };

            Assert.Equal(0, sdk.TIMMsgSendConsultationMsg("doctor2", info).Code);

            var message = Assert.Single(await received.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(("doctor2", TIMConvType.kTIMConv_C2C, "doctor2"), (message.Message_Conv_Id, message.Message_Conv_Type, message.Message_Sender_Profile.User_Profile_Identifier));
            var data = Assert.IsType<CustomElem>(Assert.Single(message.Message_Elem_Array)).Custom_Elem_Data;
            Assert.Equal(info.ToJsonString(), data.StringToObject<CustomConsultationInfo>().ToJsonString());
        }

        [Fact]
        public async Task ProfileRequest_HandsBackModule()
        {
            await LoginAsync("doctor3");

            sdk.TIMProfileGetUserProfileList(new[] { "device7" }, true, 2);

            var (list, module) = await profiles.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal((2, "device7"), (module, Assert.Single(list).User_Profile_Identifier));
        }

        void ITIMLoginCallabck.OnTIMLoginCallback(uint code, string desc) => login.TrySetResult(code);
        void ITIMLoginCallabck.OnTIMUserSigExpiredCallback() { }
        void ITIMsgCallback.OnTIMRecvNewMsg(List<Message> messInfo) => received.TrySetResult(messInfo);
        void ITIMsgCallback.OnTIMMsgGetMsgList(List<Message> messInfo) { }
        void ITIMProfileCallback.GetUserProfileList(List<UserProfile> userProfiles, int module) => profiles.TrySetResult((userProfiles, module));
    }
}
