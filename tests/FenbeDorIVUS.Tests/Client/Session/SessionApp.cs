using FenbeDor.IVUS.Client;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Session
{
    /// <summary>
    /// The client with its TIM worker. The in-process IM cloud holds one login: where the other end of the call (device or
    /// caller) is the one logged in, what the doctor's side sends it lands in Received, and what that end sends the
    /// doctor is handed to the worker as the shell's IM receive callback hands it (OnTIMRecvNewMsg -> AddMessage). Where
    /// the doctor is logged in, the device is the IM stand-in's device side.
    /// </summary>
    public abstract class SessionApp : ClientApp, ITIMsgCallback, IDisposable
    {
        private readonly List<Action> _cleanup = new();
        private TimMessageWorkerThread _worker;

        public List<CustomConsultationInfo> Received { get; } = new();

        protected void LogInToTim(string identifier)
        {
            var sdk = TImSdkService.GetInstance;
            sdk.tIMsgCallback = this;
            Assert.Equal(0, sdk.InitTImSdk(1400000001).Code);
            Assert.Equal(0, sdk.Login(identifier, "sig").Code);
            _cleanup.Add(() => { sdk.TIMLogout(); sdk.UnInitTImSdk(); sdk.tIMsgCallback = null; });
        }

        /// <summary>Starts the worker as the shell does (what comes in its first 5 s is replayed then) and hands it a signal.</summary>
        protected void Receive(string from, CallStatus status, ulong serverTime = 1)
        {
            if (_worker == null)
            {
                _worker = Get<TimMessageWorkerThread>();
                _worker.StartThread();
                _cleanup.Add(_worker.UnInit);
            }
            _worker.AddMessage(new List<Message> { new()
            {
                Message_Conv_Id = from, Message_Conv_Type = TIMConvType.kTIMConv_C2C, Message_Server_Time = serverTime,
                Message_Sender_Profile = new UserProfile { User_Profile_Identifier = from },
                Message_Elem_Array = new List<Elem> { new CustomElem { Elem_Type = TIMElemType.kTIMElem_Custom, Custom_Elem_Data = new CustomConsultationInfo
                {
                    Call_Id = "call" + serverTime, Call_Type = CallType.VideoCall, Call_Status = status,
                    inviteList = new[] { "doctor_1" }, Room_Id = 777, VideoId = new long[] { 1 }
                }.ToJsonString() } }
            } });
        }

        /// <summary>Listens on the program's mediator where a session (or the shell) listens.</summary>
        protected Task<T> Listen<T>(object key)
        {
            var got = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessageMediator.Act<T> act = t => { got.TrySetResult(t); return Task.CompletedTask; };
            var mediator = Get<MessageMediator>();
            mediator.AddListener(key, act);
            _cleanup.Add(() => mediator.RemoveListener(key, act));
            return got.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        protected Task<(T1, T2)> Listen<T1, T2>(object key)
        {
            var got = new TaskCompletionSource<(T1, T2)>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessageMediator.Act<T1, T2> act = (a, b) => { got.TrySetResult((a, b)); return Task.CompletedTask; };
            var mediator = Get<MessageMediator>();
            mediator.AddListener(key, act);
            _cleanup.Add(() => mediator.RemoveListener(key, act));
            return got.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        void ITIMsgCallback.OnTIMRecvNewMsg(List<Message> messages)
        {
            lock (Received)
                Received.AddRange(messages.Select(m => ((CustomElem)m.Message_Elem_Array[0]).Custom_Elem_Data.StringToObject<CustomConsultationInfo>()));
        }

        void ITIMsgCallback.OnTIMMsgGetMsgList(List<Message> messages) { }

        public void Dispose() => _cleanup.ForEach(a => a());
    }
}
