/*
 * Drives a remote-assistance session with one device from a Caliburn.Micro screen. On activation
 * it resolves a child ELabRemoteControlViewModel for the device and points the shared TRTC room
 * callbacks at itself. The owner side enters a TRTC room, moves Status to Apply and waits up to
 * about 62 seconds. When another user enters, Status becomes Control, the child view gets control
 * and a one-second talk timer runs. Refusal, line-busy, unknown hang-up, user exit and close
 * requests all tear down through ConDestoryAsync; dialing timeouts and wait-timer expiry release
 * the room inline. SignalR callbacks for the device channel arrive through the
 * IETouchSignalrCloudCallback members at the end.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Core;
using FenbeDorSignalr;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TIM;
using System.Timers;
using Volo.Abp.DependencyInjection;
using System.Windows;
using DynamicData;
using FenbeDor.Shared;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// Status moves from Hang to Apply (room entered, waiting for the peer) to Control (peer
    /// present) and back to Hang; PassiveEnterRoom jumps straight to Control with IsRoomOwner
    /// false, which selects the non-owner branches throughout.
    /// </summary>
    public class RemoteControlViewModel : Screen, ITransientDependency, IETouchSignalrCloudCallback
    {
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly User _userInfo;
        private readonly TimConfig _timConfig;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IConduitRepository _conduitRepository;
        private readonly ILogger<RemoteControlViewModel> _logger;
        private readonly TimMessageWorkerThread _timMessageWorkerThread;
        private readonly MessageMediator _messageMediator;
        private readonly RevisionEnum _revision;
        private readonly DeviceModel _model;
        private readonly CacheAccessor _cacheAccessor;
        private readonly ILocalMeetRecorRepository _localMeetRecorRepository;
        private readonly IRemotelyRepository _remotelyRepository;
        private readonly FenbeDorSignalrSDK _fenbedorSignalrService;
        /// <summary>
        /// Recreated by StartComputeTalkTime and released by StopComputeTalkTime; the count beside
        /// it is the number of seconds elapsed in the current call, one per 1000 ms tick.
        /// </summary>
        private System.Timers.Timer _talkTimer;
        private int _talktimecount = 0;
        private double _toolWidth = 100;
        private double _previewMinWidth;
        private double _previewMaxWidth;
        /// <summary>
        /// The default is replaced by the constructor argument, and again by PassiveEnterRoom with
        /// the room id from the invitation.
        /// </summary>
        private uint _roomId = 123123;
        /// <summary>
        /// Only JoinRoom changes this after construction, and it returns early for owners, so an
        /// owner keeps the constructor value for DestoryRoomAsync, record writes and record
        /// deletion.
        /// </summary>
        private long _meetupId = -1;
        private RCStatus _status;
        private GridLength _previewWidth;
        /// <summary>
        /// Reset to 1 on every pass through ConDestoryAsync.
        /// </summary>
        private int _autoThumbtackCount = 1;
        private int _manualThumbtackCount = 1;
        private RatioData _selectedRatioData;
        private LayoutData _selectedLayoutData;
        private System.Timers.Timer _waitAcceptTimer;
        /// <summary>
        /// Incremented on each wait-timer tick and compared with 61 there; StopWaitAcceptTimer puts
        /// it back to 0.
        /// </summary>
        public int _waitAcceptTimerCount = 0;
        /// <summary>
        /// The setter raises PropertyChanged only on a real change; the properties below use the
        /// same guard.
        /// </summary>
        public RCStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public double ToolWidth
        {
            get { return _toolWidth; }
            set
            {
                if (_toolWidth == value) return;
                _toolWidth = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToolWidth)));
            }
        }

        public GridLength PreviewWidth
        {
            get { return _previewWidth; }
            set
            {
                if (_previewWidth == value) return;
                _previewWidth = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(PreviewWidth)));
            }
        }


        public RatioData SelectedRatioData
        {
            get { return _selectedRatioData; }
            set
            {
                // The static Equals also handles null on either side, so clearing the selection
                // still notifies.
                if (Equals(_selectedRatioData, value)) return;
                _selectedRatioData = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedRatioData)));
            }
        }

        /// <summary>
        /// Each read builds a new RatioCollection, so the entry chosen in OnViewLoaded comes from a
        /// fresh list.
        /// </summary>
        public List<RatioData> RatioDataSource => new RatioCollection();

        /// <summary>
        /// Unlike RatioDataSource, this list is created once per view model.
        /// </summary>
        public List<LayoutData> LayoutDataSource { get; } = new DefaultLayouts();

        public LayoutData SelectedLayoutData
        {
            get { return _selectedLayoutData; }
            set
            {
                if (Equals(_selectedLayoutData, value)) return;
                _selectedLayoutData = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedLayoutData)));
            }
        }

        public RevisionEnum Revision =>_revision;
        /// <summary>
        /// Starts as true, so the screen acts as the owner until PassiveEnterRoom clears it;
        /// OnDeactivateAsync also clears it after its cleanup.
        /// </summary>
        private bool _isRoomOwner = true;
        public bool IsRoomOwner
        {
            get { return _isRoomOwner; }
            set
            {
                if (_isRoomOwner == value) return;
                _isRoomOwner = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRoomOwner)));
            }
        }

        /// <summary>
        /// Held false while RemoteControlHandler runs, so a second press cannot start or stop a
        /// session twice.
        /// </summary>
        private bool _isOpenRemoteEnable = true;
        public bool IsOpenRemoteEnable
        {
            get { return _isOpenRemoteEnable; }
            set
            {
                if (_isOpenRemoteEnable == value) return;
                _isOpenRemoteEnable = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpenRemoteEnable)));
            }
        }

        private Screen _remoteView;
        public Screen RemoteView
        {
            get { return _remoteView; }
            set
            {
                if (Equals(_remoteView, value)) return;
                _remoteView = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(RemoteView)));
            }
        }

        /// <summary>
        /// The room id and meetup id are optional and default to 123123 and -1; the revision comes
        /// from ConfigConsts rather than from a parameter.
        /// </summary>
        public RemoteControlViewModel(
            ILifetimeScope lifetimeScope,
            IWindowManager windowManager,
            IEventAggregator eventAggregator,
            ILogger<RemoteControlViewModel> logger,
            IConduitRepository conduitRepository,
            TimMessageWorkerThread timMessageWorkerThread,
            User user,
            TimConfig timConfig,
            IDeviceRepository deviceRepository,
            DeviceModel model,
            MessageMediator messageMediator,
            CacheAccessor cacheAccessor,
            ILocalMeetRecorRepository localMeetRecorRepository,
            IRemotelyRepository remotelyRepository,
            FenbeDorSignalrSDK fenbeDorSignalrSDK,
            uint roomId = 123123,
            long meetupId=-1
            )
        {
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _userInfo = user;
            _timConfig = timConfig;
            _deviceRepository = deviceRepository;
            _timMessageWorkerThread = timMessageWorkerThread;
            _conduitRepository = conduitRepository;
            _logger = logger;
            _model = model;
            _messageMediator = messageMediator;
            _revision = ConfigConsts.Revision;
            _cacheAccessor = cacheAccessor;
            _localMeetRecorRepository = localMeetRecorRepository;
            _remotelyRepository = remotelyRepository;
            _fenbedorSignalrService= fenbeDorSignalrSDK;
            _roomId = roomId;
            _meetupId = meetupId;
        }

        protected override void OnViewLoaded(object view)
        {
            // The SignalR callback is registered here and removed when the screen closes.
            _fenbedorSignalrService.AddSignalrCallBack(this);
            base.OnViewLoaded(view);
            // Preselects the "4:3" entry; if no entry has that name the selection is null.
            SelectedRatioData = RatioDataSource?.FirstOrDefault(t => t.Name == "4:3");
        }
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Listeners are registered before the null-model check, so they are already subscribed
            // when the screen closes on that path.
            AddListeners();
            if (_model == null)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("IVUS设备信息错误", MessageIcon.Error));
                await this.TryCloseAsync(true);
                return;
            }

            // The child screen is resolved only once; later activations reuse it.
            if (RemoteView == null)
            {
                // The device id is passed as a string to the child's "deviceSno" constructor
                // parameter.
                RemoteView = _lifetimeScope.Resolve<ELabRemoteControlViewModel>(new NamedParameter("deviceSno", _model.DeviceId.ToString()));
                await RemoteView.ActivateAsync();
            }


            // These actions live on a shared singleton, so they are reassigned here and again in
            // RemoteControlHandle to make sure this instance receives the room events.
            TRTCCloudExtension.Instance.OnUserExitAction = OnUserExitEvent;
            TRTCCloudExtension.Instance.OnUserEnterRoomAction = OnUserEnterRoomEvent;
            TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = EnterRoomCallBackEvent;

            await base.OnActivateAsync(cancellationToken);

        }
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Teardown runs while IsRoomOwner still holds its session value, so the owner-only
            // steps in ConDestoryAsync and the server-side room destroy below still apply; the
            // flag is cleared only afterwards.
            await ConDestoryAsync();
            if (IsRoomOwner)
                await _conduitRepository.DestoryRoomAsync(_meetupId);
            RemoveListeners();
            if (RemoteView != null)
                await RemoteView.DeactivateAsync(close);
            IsRoomOwner = false;
            // The SignalR callback stays registered across a deactivation that is not a close.
            if (close)
                _fenbedorSignalrService.RemoveSignalrCallBack(this);
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        #region event handle
        /// <summary>
        /// Each subscription has a matching removal in RemoveListeners; add or remove events in
        /// both lists together.
        /// </summary>
        private void AddListeners()
        {
            _messageMediator.AddListener<string>(MessageEventType.ConDialingRefuseEvent, OnConDialingRefuse);
            _messageMediator.AddListener<string>(MessageEventType.ConDialingTimeoutEvent, OnConDialingTimeout);
            _messageMediator.AddListener<string>(MessageEventType.ConDialoingLineBusyEvent, OnConDialingLineBusy);
            _messageMediator.AddListener<bool>(MessageEventType.CloseRemoteControlEvent, OnCloseRemoteControlEvent);
            _messageMediator.AddListener<string>(MessageEventType.OnUnkonwHangUpEvent, OnUnkonwHangUpEvent);
        }
        private void RemoveListeners()
        {
            _messageMediator.RemoveListener<string>(MessageEventType.ConDialingRefuseEvent, OnConDialingRefuse);
            _messageMediator.RemoveListener<string>(MessageEventType.ConDialingTimeoutEvent, OnConDialingTimeout);
            _messageMediator.RemoveListener<string>(MessageEventType.ConDialoingLineBusyEvent, OnConDialingLineBusy);
            _messageMediator.RemoveListener<bool>(MessageEventType.CloseRemoteControlEvent, OnCloseRemoteControlEvent);
            _messageMediator.RemoveListener<string>(MessageEventType.OnUnkonwHangUpEvent, OnUnkonwHangUpEvent);
        }
        /// <summary>
        /// 对方忙中断
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private async Task OnConDialingLineBusy(string t)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方正在被远程操控，设备不支持多人同时远程协助", MessageIcon.Warn));
            await ConDestoryAsync();
            // A non-owner returns from ConDestoryAsync without touching Status, so Hang is set
            // here explicitly.
            Status = RCStatus.Hang;
        }

        private async Task OnConDialingRefuse(string str)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("导管室已拒绝!", MessageIcon.Warn));
            // A refusal ends the invite, and the room and timers are released as at any other end.
            await _timMessageWorkerThread.ConHangUpBySelf();
            await ConDestoryAsync();
            // Set again here for the non-owner case, where ConDestoryAsync closes the screen and
            // leaves Status unchanged.
            Status = RCStatus.Hang;
        }

        /// <summary>
        /// Releases the room and timers here rather than through ConDestoryAsync; Status becomes
        /// Hang before the slower hang-up call.
        /// </summary>
        private async Task OnConDialingTimeout(string str)
        {
            StopWaitAcceptTimer();
            StopComputeTalkTime();
            Status = RCStatus.Hang;

            TRTCCloudExtension.Instance.ExitRoom();
            await _timMessageWorkerThread.ConHangUpBySelf();
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("对方无应答!", MessageIcon.Wait));
        }
        /// <summary>
        /// 因为设备掉线等原因异常终止远程
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private async Task OnUnkonwHangUpEvent(string t)
        {
            // Status is not set here; ConDestoryAsync sets Hang on the owner path and closes the
            // screen on the non-owner path.
            await ConDestoryAsync();
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("异常终止了远程控制!", MessageIcon.Error));
        }
        private async Task OnCloseRemoteControlEvent(bool t)
        {
            try
            {
                // The close flag t is passed on to the child screen's deactivation below.
                await _eventAggregator?.PublishOnUIThreadAsync(new ToastMsg("正在结束当前远程", MessageIcon.Wait));
                await ConDestoryAsync();
                await (RemoteView?.DeactivateAsync(t));
                await TryCloseAsync();
            }
            catch (Exception e)
            {
                _logger.LogException(e);
            }
        }
        #endregion
        #region method

        /// <summary>
        /// Central teardown. When a session is active it exits the TRTC room, stops both timers,
        /// sends the side-specific hang-up and deletes the local meet record. A non-owner then only
        /// closes the screen. An owner removes control from the child view unless the peer never
        /// arrived, then returns to Hang. Calling it again while in Hang skips the release and
        /// repeats only the closing or unset steps.
        /// </summary>
        private async Task ConDestoryAsync()
        {
            if (Status!=RCStatus.Hang)
            {
                TRTCCloudExtension.Instance.ExitRoom();
                StopWaitAcceptTimer();
                if (IsRoomOwner)
                {
                    _timMessageWorkerThread?.ConHangUpBySelf();
                }
                else
                {
                    // 被动加入的一方只清掉本地会诊状态，之后的邀请不再回复忙
                    _timMessageWorkerThread?.ConHangUp();
                }
                StopComputeTalkTime();
                // Removes the record that the talk timer writes every 60 seconds for this meetup
                // id.
                await _localMeetRecorRepository.Delete(_meetupId);
            }
            //数据归位
            _autoThumbtackCount = 1;
            // For a passive participant the session is the screen, so closing it ends everything;
            // the control and Status steps below are owner-only.
            if (!IsRoomOwner)
            {
                await TryCloseAsync();
                return;
            }

            //失能控制端
            if (Status != RCStatus.Apply)
            {
                if(RemoteView is ELabRemoteControlViewModel elabRemoteControl)
                    elabRemoteControl.UnSetControl();
            }
            Status = RCStatus.Hang;
        }

        /// <summary>
        /// Hang starts a session; Apply and Control both go through the confirm-and-stop path.
        /// </summary>
        public async Task RemoteControlHandler()
        {
            IsOpenRemoteEnable = false;
            switch (Status)
            {
                case RCStatus.Hang:
                    await RemoteControlHandle(true);
                    break;
                case RCStatus.Apply:
                    await RemoteControlHandle(false);
                    break;
                case RCStatus.Control:
                    await RemoteControlHandle(false);
                    break;
            }
            IsOpenRemoteEnable = true;
        }
        /// <summary>
        /// 远程协助启动结束
        /// </summary>
        /// <param name="isControl"></param>
        /// <returns></returns>
        public async Task RemoteControlHandle(bool isControl)
        {
            // Without the child screen there is nothing to control, so both starting and stopping
            // do nothing.
            if (RemoteView == null)
                return;
            if (isControl)
            {
                try
                {
                    //加入房间，启动本地摄像头和音频
                    TRTCCloudExtension.Instance.OnUserExitAction = OnUserExitEvent;
                    TRTCCloudExtension.Instance.OnUserEnterRoomAction = OnUserEnterRoomEvent;
                    TRTCCloudExtension.Instance.OnEnterRoomCallBackAction = EnterRoomCallBackEvent;
                    // The result of entering arrives through EnterRoomCallBackEvent, which is
                    // where ConCreateBySelf is called with the device user's identifier.
                    TRTCCloudExtension.Instance.EnterRoom(_timConfig.SdkAppId,
                         _roomId, _userInfo.TimIdentifier,
                         _timConfig.UserSign,
                        ManageLiteAV.TRTCAppScene.TRTCAppSceneVideoCall);
                    _logger.LogInformation($"加入房间================房间号: {_roomId}================");
                    //发送邀请,更改远程控制状态
                    IsRoomOwner = true;
                    Status = RCStatus.Apply;
                    // From here the peer has about 62 seconds to enter before the wait timer ends
                    // the attempt.
                    StartWaitAcceptTimer();
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("等待对方接受远程协助...", MessageIcon.Wait));
                }
                catch (Exception ex)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(ex.Message, MessageIcon.Error));
                    _logger.LogException(ex);
                }

            }
            else
            {
                // Stopping asks for confirmation first; only an OK result tears the session down.
                var notifyWindowView = _lifetimeScope.Resolve<NotifyWindowViewModel>();
                notifyWindowView.MessageType = NotifyWindowType.Confirm;
                notifyWindowView.Text = "是否结束远程协助";
                // The returned owner object goes to the window manager under the "Owner" settings
                // key.
                dynamic owner = notifyWindowView.SetOwner(this);
                IDictionary<string, dynamic> dic = new Dictionary<string, dynamic>
                {
                    { "Owner", owner }
                };
                await _windowManager.ShowDialogAsync(notifyWindowView, null, dic);
                if (notifyWindowView.MessageResult == NotifyWindowResult.OK)
                {
                    await ConDestoryAsync();
                }
            }

            await Task.CompletedTask;
        }
        /// <summary>
        /// 开关麦克风
        /// </summary>
        /// <param name="isOpen"></param>
        /// <returns></returns>
        public async Task MicMuteHandle(bool isOpen)
        {
            if (isOpen)
            {
                TRTCCloudExtension.Instance.StartLocalAudio();
            }
            else
            {
                TRTCCloudExtension.Instance.StopLocalAudio();
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        public async Task Exit()
        {
            // Confirmation is asked only while a session is in progress; Cancel leaves the screen
            // open, and an idle screen closes at once.
            if (Status!=RCStatus.Hang)
            {
                var notifyWindowView = _lifetimeScope.Resolve<NotifyWindowViewModel>();
                notifyWindowView.MessageType = NotifyWindowType.Confirm;
                notifyWindowView.Text = "是否结束远程协助";
                await _windowManager.ShowDialogAsync(notifyWindowView);
                if (notifyWindowView.MessageResult == NotifyWindowResult.OK)
                {
                    await ConDestoryAsync();
                }else
                {
                    return;
                }
            }
            await TryCloseAsync(true);
        }
        /// <summary>
        /// 被动加入房间
        /// </summary>
        /// <param name="customConsultationInfo"></param>
        public void PassiveEnterRoom(CustomConsultationInfo customConsultationInfo)
        {
            _logger.LogInformation($"自己准备进入房间,房间号:{_roomId}");
            this._roomId = customConsultationInfo.Room_Id;
            IsRoomOwner = false;
            TRTCCloudExtension.Instance.EnterRoom(_timConfig.SdkAppId,
                customConsultationInfo.Room_Id, _userInfo.TimIdentifier,
                _timConfig.UserSign,
                ManageLiteAV.TRTCAppScene.TRTCAppSceneVideoCall);

            Status = RCStatus.Control;
        }


        /// <summary>
        /// Fetches the meetup id for a passive participant on a thread pool thread; if the result
        /// is not successful, _meetupId keeps its previous value.
        /// </summary>
        private async void JoinRoom()
        {
            if (IsRoomOwner)
                return;
            try
            {
                await Task.Run(async () =>
                {
                    var apiResult = await _conduitRepository.JoinRoomAsync(_roomId);
                    if (apiResult.IsSuccess)
                        _meetupId = apiResult.Data.MeetupId.Value;
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The local user's own id only logs. Any other id means the peer has arrived: the mic is
        /// muted, Status becomes Control, the wait timer stops and the child view gets control.
        /// </summary>
        private async void OnUserEnterRoomEvent(string userId)
        {
            if (_userInfo.TimIdentifier.Equals(userId))
            {
                _logger.LogInformation("自己进入房间!!!!!!!!!!");
            }
            else
            {
                _logger.LogInformation(userId + "进入房间==========");
                await MicMuteHandle(false);
                Status = RCStatus.Control;
                StopWaitAcceptTimer();
                if (IsRoomOwner)
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("导管室已同意!", MessageIcon.Success));
                // Restarts the talk timer started in EnterRoomCallBackEvent, resetting the count
                // to 0 so talk time is measured from the peer's arrival.
                StartComputeTalkTime();
                if (RemoteView is ELabRemoteControlViewModel elabRemoteControl)
                    elabRemoteControl.SetControl();
            }
        }

        /// <summary>
        /// Reason codes 0 and 2 get the "ended" message and every other code the "interrupted" one;
        /// both then tear down the same way.
        /// </summary>
        private async void OnUserExitEvent(string userId, int reason)
        {
            if (reason == 0 || reason == 2)
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("远程协助已结束!", MessageIcon.Warn));
            else
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("远程协助中断!", MessageIcon.Warn));
            _logger.LogInformation(userId + "退出房间....");
            await ConDestoryAsync();
        }

        /// <summary>
        /// On success the self-enter call only logs and JoinRoom acts only for a non-owner; only
        /// the owner sends the invitation. On failure only the owner reacts.
        /// </summary>
        private async void EnterRoomCallBackEvent(bool isSuccess)
        {
            if (isSuccess)
            {
                OnUserEnterRoomEvent(_userInfo.TimIdentifier);
                JoinRoom();
                StartComputeTalkTime();
                if (IsRoomOwner)
                    await _timMessageWorkerThread.ConCreateBySelf(_roomId, new[] { _model.User.TimIdentifier });
            }
            else
            {
                if (IsRoomOwner)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("加入房间失败!", MessageIcon.Error));
                    await ConDestoryAsync();
                }
            }
        }

        /// <summary>
        /// Replaces any running timer and resets the count. Each 1000 ms tick adds one second; for
        /// the owner, curCount also counts ticks and writes a record once it reaches 60. For
        /// example, ticks 1 to 60 bring curCount to 60, and tick 61 writes a record holding 60
        /// seconds before the total moves to 61; the next record comes at tick 121 with 120.
        /// </summary>
        private void StartComputeTalkTime()
        {
            Task.Run(() =>
            {
                if (_talkTimer != null)
                {
                    _talktimecount = 0;
                    _talkTimer?.Stop();
                    _talkTimer?.Dispose();
                }
                _talkTimer = new System.Timers.Timer();
                _talkTimer.Interval = 1000L;
                // Local to this timer instance, so every restart begins a fresh minute count.
                int curCount = 0;
                _talkTimer.Elapsed += (s, e) =>
                {
                    if (IsRoomOwner)
                    {
                        if (curCount >= 60)
                        {
                            curCount = 0;
                            LocalMeetRecord record = new LocalMeetRecord(_meetupId, _userInfo.UserId!.Value, _talktimecount);
                            InsertLocalMeetRecord(record, _localMeetRecorRepository);
                        }
                        curCount++;
                    }
                    _talktimecount++;
                };
                _talkTimer.Start();
            });
        }

        /// <summary>
        /// With no timer present this only resets the count.
        /// </summary>
        private void StopComputeTalkTime()
        {
            _talkTimer?.Stop();
            _talkTimer?.Close();
            _talkTimer?.Dispose();
            _talkTimer = null;
            _talktimecount = 0;
        }
        /// <summary>
        /// 启动等待连接的计时器，超过一定时间直接退出连接
        /// </summary>
        private void StartWaitAcceptTimer()
        {
            Task.Run(() =>
            {
                if(_waitAcceptTimer!=null)
                {
                    _waitAcceptTimer?.Stop();
                    _waitAcceptTimer?.Dispose();
                }
                _waitAcceptTimer = new System.Timers.Timer();
                _waitAcceptTimer.Interval = 1000L;
                _waitAcceptTimer.Elapsed += async (s, e) =>
                {
                    _waitAcceptTimerCount++;
                    // The count passes 61 on the 62nd tick, about 62 seconds after start.
                    if (_waitAcceptTimerCount > 61)
                    {
                        // Status is set first, so the Hang check in ConDestoryAsync skips a second
                        // release; the timer stops before the hang-up, so later ticks do not repeat it.
                        Status = RCStatus.Hang;
                        StopWaitAcceptTimer();

                        TRTCCloudExtension.Instance.ExitRoom();
                        await _timMessageWorkerThread.ConHangUpBySelf();
                        StopComputeTalkTime();
                        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("连接超时！", MessageIcon.Warn));
                    }
                };
                _waitAcceptTimer.Start();
            });
        }

        /// <summary>
        /// Also zeroes the tick count, so the next StartWaitAcceptTimer counts from the beginning.
        /// </summary>
        private void StopWaitAcceptTimer()
        {
            _waitAcceptTimer?.Stop();
            _waitAcceptTimer?.Close();
            _waitAcceptTimer?.Dispose();
            _waitAcceptTimer = null;
            _waitAcceptTimerCount = 0;
        }


        #endregion

        /// <summary>
        /// 工具区隐藏显示
        /// </summary>
        /// <param name="isOpen"></param>
        public void OpenToolView(bool? isOpen)
        {
            // The pattern "is true" treats null as false, so only an explicit true collapses the
            // tool area to width 0; false or null gives 100.
            ToolWidth = isOpen is true ? 0 : 100;
        }
        #region PeerConnection Method
        /// <summary>
        /// PeerConnection服务返回结果
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public async Task ReceiveResultAsync(DORESULT result)
        {
            // Code 0 is treated as success and ignored; any other code shows the service message
            // and closes the screen.
            if (result.Code != 0)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.Message, MessageIcon.Error));
                await TryCloseAsync(true);
            }
        }
        /// <summary>
        /// 房间销毁
        /// </summary>
        /// <returns></returns>
        public async Task OnReceiveDestroyRoomCallBack()
        {
            // Closes unconditionally, whatever state the session is in.
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("房间已销毁！", MessageIcon.Error));
            await TryCloseAsync(true);
        }
        /// <summary>
        /// 请求创建房间成功/失败
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public async Task ReceiveResultCallBack(DORESULT result)
        {
            // Same handling as ReceiveResultAsync: any nonzero code shows the message and closes.
            if (result.Code != 0)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.Message, MessageIcon.Error));
                await TryCloseAsync(true);
            }
        }
        /// <summary>
        /// 用户已经加入房间
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task OnReceiveInviteJoinRoomCallBack(string userId)
        {
            // Completes immediately without acting, like the other empty callbacks below.
            await Task.CompletedTask;
        }
        /// <summary>
        /// 用户离开房间
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task OnUserLeaveRoomCallBack(string userId)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设备异常", MessageIcon.Error));
            // Closes the peer connection first, then leaves the SignalR room named by the device
            // id.
            await _fenbedorSignalrService?.ClosePeerAsync();
            await _fenbedorSignalrService?.ExitRoomAsync(_model.DeviceId.ToString());
            await Task.CompletedTask;
        }
        /// <summary>
        /// 用户加入房间
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task OnUserJoinRoomCallBack(string userId)
        {
            await Task.CompletedTask;
        }
        /// <summary>
        /// 自己加入房间
        /// </summary>
        /// <returns></returns>
        public async Task OnSelfJoinRoomCallBack()
        {
            await Task.CompletedTask;
        }
        /// <summary>
        /// 建立远程通道结果
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public async Task OnCreateRoomCallBack(bool res)
        {
            if (res)
            {
                // The client joins the device-named room before inviting the device into it.
                await _fenbedorSignalrService.JoinRoomAsync(_model.DeviceId.ToString());
                await _fenbedorSignalrService.InviteDeviceJoinRoomAsync(_model.DeviceId.ToString());
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设备异常", MessageIcon.Error));
            }
        }

        public async Task OnReceiveHidCommandAsync(byte[] datas)
        {
            await Task.CompletedTask;
        }

        public Task ReceiveGetDeviceListAsync(string[] devices)
        {
            return Task.CompletedTask;
        }
        public Task ReceiveRebootAsync()
        {
            return Task.CompletedTask;
        }
        public Task ReceiveRestartServerAsync()
        {
            return Task.CompletedTask;
        }
        public Task ReceiveDevicePortAsync(string[] comPorts)
        {
            return Task.CompletedTask;
        }
        #endregion

        internal static void InsertLocalMeetRecord(LocalMeetRecord record, ILocalMeetRecorRepository localMeetRecorRepository)
        {
            // Runs on a thread pool thread without awaiting, so a talk-timer tick does not wait on
            // the repository write.
            Task.Run(async () =>
            {
                await localMeetRecorRepository.Add(record);
            });
        }
    }
}
