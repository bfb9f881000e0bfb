using FenbeDor.IVUS.Client;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Session
{
    /// <summary>
    /// Job 9 through its WPF-free legs: RemoteControlViewModel and ELabRemoteControlViewModel themselves can't load on
    /// Linux (GridLength and Point? fields), so the test drives the worker they call and listens where they listen.
    /// </summary>
    public class SessionTests : SessionApp
    {
        [Fact]
        public async Task Session_invites_the_device_by_TIM_and_cancels_once_on_hang_up()
        {
            LogInTheOtherEnd("device_101");
            var worker = Get<TimMessageWorkerThread>();

            await worker.ConCreateBySelf(123, new[] { "device_101" });
            await worker.ConHangUpBySelf();
            await worker.ConHangUpBySelf();
            await worker.ConCreateBySelf(124, new[] { "device_101" });

            await Until(() => Received.Count >= 3);
            Assert.Equal(new[] { CallStatus.DIALING, CallStatus.CANCEL, CallStatus.DIALING }, Received.Select(r => r.Call_Status));
            Assert.Equal((123u, "device_101", Received[0].Call_Id), (Received[1].Room_Id, Received[1].inviteList.Single(), Received[1].Call_Id));
            Assert.NotEqual(Received[0].Call_Id, Received[2].Call_Id);
        }

        [Theory]
        [InlineData(CallStatus.REJECT, MessageEventType.ConDialingRefuseEvent)]
        [InlineData(CallStatus.LINE_BUSY, MessageEventType.ConDialoingLineBusyEvent)]
        [InlineData(CallStatus.UNKNOWN, MessageEventType.OnUnkonwHangUpEvent)]
        public async Task Device_answer_reaches_the_session_as_its_event(CallStatus answer, MessageEventType sessionEvent)
        {
            var raised = Listen<string>(sessionEvent);
            Receive("device_101", answer);
            await raised;
        }
    }
}
