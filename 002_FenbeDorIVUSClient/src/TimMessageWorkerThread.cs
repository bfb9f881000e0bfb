/*
 * Handles incoming TIM instant-messaging messages on a background loop and drives the consultation
 * (video call) signalling carried in custom elements. AddMessage fills a concurrent queue, and
 * ProcessMessageThread drains it after StartThread, passing each element to a handler chosen by
 * its type. For five seconds after start, custom messages are buffered instead of handled. After
 * that, only the newest buffered one by server time is replayed, so a call from offline time is
 * judged by its final state. Two fields hold the call state: the open incoming-call dialog and the
 * active consultation info. While either is set, a new invitation is answered as busy.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using Microsoft.Win32;
using TIM;
using Volo.Abp.DependencyInjection;
using Timer = System.Timers.Timer;

namespace FenbeDor.IVUS.Client;

public class TimMessageWorkerThread : ISingletonDependency
{
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly MessageMediator _messageMediator;
    /// <summary>
    /// Run flag of the loop. StartThread sets it and UnInit clears it; the loop exits at its next
    /// check.
    /// </summary>
    private bool _isStart;
    /// <summary>
    /// UnInit sets this to null. AddMessage recreates it when needed, and GetMessage treats null as
    /// empty.
    /// </summary>
    private ConcurrentQueue<Message> _timMessage;
    private CustomConsultationInfo _customConsultationInfo;
    private ConRequestViewModel _conRequestViewModel;
    /// <summary>
    /// Guards enqueuing, the first-load flag and the buffered consultation list together.
    /// </summary>
    private readonly object mLocker = new();
    /// <summary>
    /// Stays true until the first-load timer fires; while true, custom messages go to
    /// _consultationList.
    /// </summary>
    private bool _isFirstLoad = true;
    private readonly List<Message> _consultationList = new();

    public TimMessageWorkerThread(ILifetimeScope lifetimeScope, IWindowManager windowManager,
        IEventAggregator eventAggregator, MessageMediator messageMediator)
    {
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        _eventAggregator = eventAggregator;
        _messageMediator = messageMediator;
        _timMessage = new ConcurrentQueue<Message>();
    }

    public void StartThread()
    {
        _isStart = true;
        // Fire-and-forget: the loop runs on a thread-pool thread until _isStart turns false.
        Task.Run(ProcessMessageThread).ConfigureAwait(false);
        FirstLoadTimerEvent();
    }

    public void UnInit()
    {
        _isStart = false;
        // Any AddMessage after this creates a fresh queue, but nothing drains it until StartThread
        // runs again.
        _timMessage = null;
    }

    public void AddMessage(List<Message> messages)
    {
        lock (mLocker)
        {
            _timMessage ??= new ConcurrentQueue<Message>();

            foreach (var record in messages) _timMessage.Enqueue(record);
        }
    }

    private Message GetMessage()
    {
        // Both a null queue and an empty queue yield null, which the loop simply skips.
        if (_timMessage?.TryDequeue(out var result) ?? false) return result;

        return null;
    }

    private void FirstLoadTimerEvent()
    {
        // One-shot timer: its handler stops and disposes it on the first Elapsed, 5000 ms after
        // Start.
        var firstLoadTimer = new Timer();
        Task.Run(() =>
        {
            firstLoadTimer.Interval = 5000;
            firstLoadTimer.Elapsed += (s, e) =>
            {
                firstLoadTimer.Stop();
                firstLoadTimer.Dispose();
                // Cleared only after the buffered batch is handled, so live handling starts after
                // the replay; both under the buffer's lock, so no message is added to the list
                // during or after the replay.
                lock (mLocker)
                {
                    ProsesOffLineConMessage();
                    _isFirstLoad = false;
                }
            };
            firstLoadTimer.Start();
        }).ConfigureAwait(false);
    }

    private void ProcessMessageThread()
    {
        while (_isStart)
        {
            var msg = GetMessage();

            // All elements of a message are handled in array order; the whole message is logged
            // once per element.
            if (msg != null)
                foreach (var t in msg.Message_Elem_Array)
                {
                    Console.WriteLine(JsonSerializer.Serialize(msg));
                    OnProcessElem(t.Elem_Type, msg, t);
                }

            // Sleeps even after handling a message, so the loop handles at most about 100 messages
            // per second.
            Thread.Sleep(10);
        }
    }

    private void AddConMessage(Message message)
    {
        lock (mLocker)
        {
            _consultationList.Add(message);
            // Every buffered message is reported read at once, although only the newest is
            // processed later.
            TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type,
                message.ToJsonString());
            Console.WriteLine($"刚登陆收到会诊信息:当前:总条数{_consultationList.Count}");
        }
    }

    //离线最后一条，确定是否发起了会诊
    private void ProsesOffLineConMessage()
    {
        if (_consultationList.Count <= 0) return;

        // Ascending by server time, then the last element: for times 100, 300 and 200, the message
        // at 300 is picked. The guard above keeps the list non-empty.
        var lastMessage = _consultationList.OrderBy(t => t.Message_Server_Time).ToList().LastOrDefault();
        // This runs inside the timer's lock; because the method is async void, only its part
        // before the first real await runs under that lock.
        ProcessElemCustomMessage(lastMessage, lastMessage.Message_Elem_Array[0] as CustomElem);
        TImSdkService.GetInstance.TIMMsgReportReaded(lastMessage.Message_Conv_Id, lastMessage.Message_Conv_Type, null);
    }

    /// <summary>
    /// Element types other than these five are ignored.
    /// </summary>
    private void OnProcessElem(TIMElemType timElemType, Message message, Elem elem)
    {
        switch (timElemType)
        {
            case TIMElemType.kTIMElem_Custom:
                OnProcessElemCustomEvent(message, elem);
                break;
            case TIMElemType.kTIMElem_FriendChange:
                OnProcessFriendChangeElem(message, elem);
                break;
            case TIMElemType.kTIMElem_ProfileChange:
                OnProcessProfileChangeElem(message, elem);
                break;
            case TIMElemType.kTIMElem_GroupReport:
                OnProcessGroupReportElem(message, elem);
                break;
            case TIMElemType.kTIMElem_GroupTips:
                OnProcessGroupTipsElem(message, elem);
                break;
        }
    }

    private void OnProcessElemCustomEvent(Message message, Elem elem)
    {
        // Own messages return before the buffering check, so they are never buffered or replayed.
        if (message.Message_Is_From_Self) return; //如果是自己发送的消息 不做处理

        // The flag check and the buffering happen under one lock with the timer's replay, so a
        // message either joins the buffer before the replay or is handled live.
        lock (mLocker)
            if (_isFirstLoad)
            {
                AddConMessage(message);
                return;
            }
        ProcessElemCustomMessage(message, elem as CustomElem);
    }

    /// <summary>
    /// async void: the loop does not wait for this to finish and moves on to the next element.
    /// </summary>
    private async void ProcessElemCustomMessage(Message message, CustomElem elem)
    {
        Console.WriteLine(JsonSerializer.Serialize(message));
        // A group_create payload is only marked read and dispatches nothing.
        if (elem.Custom_Elem_Data == "group_create")
        {
            TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type, null);
            return;
        }

        var info = elem.Custom_Elem_Data.ToEntityData<CustomConsultationInfo>();
        // If parsing gives null, no event is raised, but the message is still marked read below.
        if (info != null) await OnProcessCallStatus(info.Call_Status, message, info);

        TImSdkService.GetInstance.TIMMsgReportReaded(message.Message_Conv_Id, message.Message_Conv_Type, null);
    }

    private async Task OnProcessCallStatus(CallStatus callStatus, Message message,
        CustomConsultationInfo customConsultationInfo)
    {
        // Unknown and any unlisted status fall through to the unknown hang-up event.
        switch (callStatus)
        {
            case CallStatus.DIALING:
                OnConDiaLing(message, customConsultationInfo);
                break;
            case CallStatus.CANCEL:
                await OnConHandUp(message, customConsultationInfo);
                break;
            case CallStatus.CHANGE:
                await OnConChangeSignalInfo(message, customConsultationInfo);
                break;
            case CallStatus.LINE_BUSY:
                await OnLineBusy(message, customConsultationInfo);
                break;
            case CallStatus.REJECT:
                await OnReject(message, customConsultationInfo);
                break;
            default:
                await OnUnknownHangUp(message, customConsultationInfo);
                break;
        }
    }

    #region

    private async Task OnReject(Message message, CustomConsultationInfo customConsultationInfo)
    {
        await _messageMediator.DispathMessageAsync(MessageEventType.ConDialingRefuseEvent, string.Empty);
    }

    private async Task OnLineBusy(Message message, CustomConsultationInfo customConsultationInfo)
    {
        await _messageMediator.DispathMessageAsync(MessageEventType.ConDialoingLineBusyEvent, string.Empty);
    }

    #endregion

    #region

    /// <summary>
    /// A DIALING status from the other side is an incoming call invitation. It is handled on the UI
    /// thread because it may open a dialog.
    /// </summary>
    private void OnConDiaLing(Message message, CustomConsultationInfo newCustomInfo)
    {
        // This is not awaited, so the DIALING case returns before the dialog is shown or closed.
        Execute.OnUIThreadAsync(async () =>
        {
            //已经展示了窗体或正在会诊 现在是正忙状态
            if (_conRequestViewModel != null || _customConsultationInfo != null)
            {
                newCustomInfo.Call_Status = CallStatus.LINE_BUSY;
                // The busy reply reuses the incoming info with only its status changed and sends
                // it back to the same conversation.
                TImSdkService.GetInstance.TIMMsgSendConsultationMsg(message.Message_Conv_Id,
                    newCustomInfo);
            }
            else
            {
                _conRequestViewModel = _lifetimeScope.Resolve<ConRequestViewModel>();
                _conRequestViewModel.InitCallerInfo(message.Message_Sender_Profile.User_Profile_Identifier);

                // Waits until the dialog closes. Meanwhile a CANCEL handled by OnConHandUp can
                // close it and null the field, hence the null-conditional checks below.
                await _windowManager.ShowDialogAsync(_conRequestViewModel);

                // If the caller cancelled, the field is null here, so this test fails; the switch
                // below then gets null and sends UNKNOWN.
                if (_conRequestViewModel?.CallNotConnectedType == CallNotConnectedType.Accepted)
                {
                    // Storing the info marks a consultation in progress, so later invitations get
                    // busy replies until ConHangUp or ConHangUpBySelf clears it.
                    _customConsultationInfo = newCustomInfo;
                    await _messageMediator.DispathMessageAsync(MessageEventType.AcceptConRequestEvent,
                        message.Message_Sender_Profile.User_Profile_Identifier, newCustomInfo);
                }
                else
                {
                    newCustomInfo.Call_Status = _conRequestViewModel?.CallNotConnectedType switch
                    {
                        CallNotConnectedType.Rejected => CallStatus.REJECT,
                        CallNotConnectedType.Busy => CallStatus.LINE_BUSY,
                        _ => CallStatus.UNKNOWN
                    };
                    TImSdkService.GetInstance.TIMMsgSendConsultationMsg(message.Message_Conv_Id, newCustomInfo);
                }

                // Cleared in every branch so the next invitation can open a new dialog.
                _conRequestViewModel = null;
            }
        });
    }

    #endregion

    #region 会诊状态

    //对端挂断
    private async Task OnConHandUp(Message message, CustomConsultationInfo customInfo)
    {
        // A CANCEL matters only while the invitation dialog is open; otherwise it is ignored.
        if (_conRequestViewModel == null) return;
        await _conRequestViewModel.TryCloseAsync();
        _conRequestViewModel = null;
    }

    //改变会诊状态
    private async Task OnConChangeSignalInfo(Message message, CustomConsultationInfo customConsultationInfo)
    {
        await _messageMediator.DispathMessageAsync(MessageEventType.ConSignalChangeEvent,
            customConsultationInfo.VideoId.ToList());
    }

    private async Task OnUnknownHangUp(Message message, CustomConsultationInfo customConsultationInfo)
    {
        await _messageMediator.DispathMessageAsync(MessageEventType.OnUnkonwHangUpEvent, string.Empty);
    }

    #endregion

    #region

    //自己挂断
    public async Task ConHangUpBySelf()
    {
        try
        {
            // Returning from inside try still runs finally, so the state is cleared in every case,
            // including when a send throws.
            if (_customConsultationInfo == null) return;
            _customConsultationInfo.Call_Status = CallStatus.CANCEL;
            // CANCEL is sent to each invitee by identifier, not to a conversation id.
            foreach (var inviteUid in _customConsultationInfo.inviteList)
                TImSdkService.GetInstance.TIMMsgSendConsultationMsg(inviteUid, _customConsultationInfo);
        }
        finally
        {
            _customConsultationInfo = null;
        }

        // No real asynchronous work: the sends are synchronous calls, and a completed task is
        // awaited.
        await Task.CompletedTask;
    }

    public async Task ConHangUp()
    {
        // Drops the local call state without sending anything to the other side.
        _customConsultationInfo = null;
        await Task.CompletedTask;
    }

    //自己得到发送请求
    public async Task ConCreateBySelf(uint roomId, string[] inviteList)
    {
        // A new Call_Id per call. The DIALING status here is what the receiver treats as an
        // invitation.
        var customInfo = new CustomConsultationInfo
        {
            Call_Id = Guid.NewGuid().ToString(),
            Call_Type = CallType.VideoCall,
            Call_Status = CallStatus.DIALING,
            inviteList = inviteList,
            Room_Id = roomId
        };

        // Invitations go out before the state is stored; if a send throws, _customConsultationInfo
        // stays unchanged.
        foreach (var inviteUid in inviteList) TImSdkService.GetInstance.TIMMsgSendConsultationMsg(inviteUid, customInfo);

        _customConsultationInfo = customInfo;
        await Task.CompletedTask;
    }

    #endregion

    #region 好友关系

    //TIM_FRIEND_CHANGE_ELEM
    public void OnProcessFriendChangeElem(Message message, Elem elem)
    {
        var valChangeElem = elem as FriendChangeElem;
        // Change types other than these four are ignored.
        switch (valChangeElem.Friend_Change_Elem_Change_Type)
        {
            case TIMFriendChangeType.TIMFriendChangeAdd:
                OnTIMFriendChangeFriendAdd(message, valChangeElem);
                break;
            case TIMFriendChangeType.TIMFriendChangeDel:
                OnTIMFriendChangeFriendDel(message, valChangeElem);
                break;
            case TIMFriendChangeType.TIMFriendPendencyAdd:
                OnTIMFriendPendencyAdd(message, valChangeElem);
                break;
            case TIMFriendChangeType.TIMFriendChangeFriendProfileUpdate:
                OnkTIMFriendChangeFriendProfileUpdate(message, valChangeElem);
                break;
        }
    }

    private async void OnTIMFriendPendencyAdd(Message message, FriendChangeElem friendChangeElem)
    {
        // A new pending friend request raises NewApplyDevice with true as its payload.
        await _messageMediator.DispathMessageAsync(MessageEventType.NewApplyDevice, true);
    }

    private void OnkTIMFriendChangeFriendProfileUpdate(Message message, FriendChangeElem elem)
    {
        var users = elem.Friend_Change_Elem_Friend_Profile_Update_Item_Array;
    }

    private void OnTIMFriendChangeFriendAdd(Message message, FriendChangeElem elem)
    {
        var users = elem.Friend_Change_Elem_Friend_Add_Identifier_Array;
        // Requests the profiles of the identifiers that were just added as friends.
        TImSdkService.GetInstance.TIMProfileGetUserProfileList(users, true, 2);
    }

    private void OnTIMFriendChangeFriendDel(Message message, FriendChangeElem elem)
    {
        var users = elem.Friend_Change_Elem_Friend_Del_Identifier_Array;
    }

    #endregion

    #region 用户信息

    private void OnProcessProfileChangeElem(Message messag, Elem elem)
    {
    }

    #endregion

    #region 群组

    private void OnProcessGroupReportElem(Message messag, Elem elem)
    {
    }

    private void OnProcessGroupTipsElem(Message messag, Elem elem)
    {
    }

    #endregion
}
