using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Session
{
    /// <summary>
    /// Job 10: an invitation raises ConRequestViewModel (the ring plays on its view's load: SoundPlayer, Windows only),
    /// the answer goes back to the caller, an accept tells the shell to join (whose RemoteControlViewModel can't load on
    /// Linux). Invitations of the first 5 s are replayed then, only the latest.
    /// </summary>
    public class IncomingRequestTests : SessionApp
    {
        private const string Caller = "doctor_2";

        [Theory]
        [InlineData(true, CallStatus.DIALING)]
        [InlineData(false, CallStatus.REJECT)]
        [InlineData(null, CallStatus.UNKNOWN)] // closed unanswered: the branch a miss after 50 s takes too
        public async Task Invitation_asks_the_doctor_and_answers_the_caller(bool? accept, CallStatus reply)
        {
            LogInToTim(Caller);
            Get<CacheAccessor>().AllFriends.Add(new UserProfileInfoEntity { Idenitifer = Caller, NickName = "李医生" });
            Windows.OnDialog = m =>
            {
                if (accept != null) ((ConRequestViewModel)m).HandleRequestAsync(accept.Value).Wait();
                return null;
            };
            var joined = Listen<string, CustomConsultationInfo>(MessageEventType.AcceptConRequestEvent);

            Receive("doctor_3", CallStatus.DIALING, serverTime: 1);
            Receive(Caller, CallStatus.DIALING, serverTime: 2);

            if (accept == true)
            {
                var (who, info) = await joined;
                Assert.Equal((Caller, 777u, reply), (who, info.Room_Id, info.Call_Status));
                Receive(Caller, CallStatus.DIALING, serverTime: 3); // 会诊中又来邀请：回复占线，不再弹窗
                await Until(() => Received.Count >= 1);
                Assert.Equal(CallStatus.LINE_BUSY, Received[0].Call_Status);
            }
            else
            {
                await Until(() => Received.Count >= 1, 10000);
                Assert.Equal(reply, Received[0].Call_Status);
            }
            Assert.Equal("李医生", Assert.Single(Windows.Shown.OfType<ConRequestViewModel>()).DisplayName);
        }
    }
}
