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
        /// <summary>As RemoteControlHandle and EnterRoomCallBackEvent do: the owner enters, invites from the entered handler, hears the device.</summary>
        [Fact]
        public async Task Owner_enters_the_room_invites_the_device_from_the_entered_answer_and_hears_it_enter()
        {
            LogInToTim("doctor_1");
            var worker = Get<TimMessageWorkerThread>();
            var trtc = TRTCCloudExtension.Instance;
            // returned flips only after EnterRoom returns. enteredAfterReturn then proves the
            // entered callback came later, not from inside EnterRoom.
            var (returned, enteredAfterReturn) = (false, (bool?)null);
            var entered = new TaskCompletionSource<string>();
            trtc.OnUserEnterRoomAction = id => entered.TrySetResult(id);
            trtc.OnEnterRoomCallBackAction = async ok =>
            {
                enteredAfterReturn = ok && returned;
                // The invite goes out from the entered callback, as the session does, so the
                // device is asked only once the room exists.
                await worker.ConCreateBySelf(125, new[] { "device_101" });
            };
            try
            {
                trtc.EnterRoom(1400000001, 125, "doctor_1", "sig");
                returned = true;
                Assert.Equal("device_101", await entered.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.True(enteredAfterReturn);
            }
            finally
            {
                trtc.ExitRoom();
                // The callback is cleared so a later room event doesn't reach this test's finished
                // completion source.
                trtc.OnUserEnterRoomAction = null;
            }
        }

        [Fact]
        public async Task Session_invites_the_device_by_TIM_and_cancels_once_on_hang_up()
        {
            LogInToTim("device_101");
            var worker = Get<TimMessageWorkerThread>();

            // Create, hang up twice, create again: the second hang-up must send nothing, giving
            // exactly three messages.
            await worker.ConCreateBySelf(123, new[] { "device_101" });
            await worker.ConHangUpBySelf();
            await worker.ConHangUpBySelf();
            await worker.ConCreateBySelf(124, new[] { "device_101" });

            await Until(() => Received.Count >= 3);
            Assert.Equal(new[] { CallStatus.DIALING, CallStatus.CANCEL, CallStatus.DIALING }, Received.Select(r => r.Call_Status));
            // The cancel carries room 123, the invited device and the first invite's Call_Id.
            Assert.Equal((123u, "device_101", Received[0].Call_Id), (Received[1].Room_Id, Received[1].inviteList.Single(), Received[1].Call_Id));
            // A new session gets a new call id.
            Assert.NotEqual(Received[0].Call_Id, Received[2].Call_Id);
        }

        [Theory]
        [InlineData(CallStatus.REJECT, MessageEventType.ConDialingRefuseEvent)]
        [InlineData(CallStatus.LINE_BUSY, MessageEventType.ConDialoingLineBusyEvent)]
        [InlineData(CallStatus.UNKNOWN, MessageEventType.OnUnkonwHangUpEvent)]
        public async Task Device_answer_reaches_the_session_as_its_event(CallStatus answer, MessageEventType sessionEvent)
        {
            // The listener is added before the signal, so the event can't be missed.
            var raised = Listen<string>(sessionEvent);
            Receive("device_101", answer);
            await raised;
        }
    }
}
