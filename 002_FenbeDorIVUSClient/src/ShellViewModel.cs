/*
 * Hosts the main window's modules, sorted by their Index, and activates the first one. It also
 * runs the session with the TIM chat SDK. On activation it sets up the SDK, registers itself for
 * every SDK callback, starts the message worker thread and logs in. After that it starts the
 * SignalR service and, in the background, sends any locally stored meeting records. SDK callbacks
 * pass their data on to the shared cache, the message mediator or the event aggregator.
 * Deactivation logs out and drops all subscriptions, then ends the process unless a logout or a
 * kick offline cleared _isShutDown first.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using FenbeDorSignalr;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using TIM;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// Implementing every SDK callback interface lets InitTim register this one instance for all of
    /// them. IHandle&lt;ToastMsg&gt; lets any publisher show a toast through HandleAsync.
    /// </summary>
    public class ShellViewModel : Conductor<IShellModule>.Collection.OneActive, ITIMLoginCallabck, ITIMKickedOfflineCallabck, ITIMsgCallback, ITIMConvCallback, ITIMGroupCallback,ITIMProfileCallback, ITIMRelationShipCallabck,IHandle<ToastMsg>, ITransientDependency
    {
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IWindowManager _windowManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IObjectMapper _objectMapper;
        private readonly TimConfig _timConfig;
        private readonly CacheAccessor _cacheAccessor;
        private readonly TimMessageWorkerThread _timMessageWorkerThread;
        private readonly MessageMediator _messageMediator;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IConfiguration _configuration;
        private readonly IRemotelyRepository _remotelyRepository;
        private readonly IConduitRepository _conduitRepository;
        private readonly FenbeDorSignalrSDK _fenbedorSignalrService;
        private readonly RevisionEnum _revision;
        private readonly string _versionNum;
        /// <summary>
        /// Set only once, from configuration in the constructor; a change notification is raised
        /// only when the value differs.
        /// </summary>
        public RevisionEnum Revision
        {
            get => _revision;
            init
            {
                if (_revision == value)
                    return;
                _revision = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Revision)));
            }
        }
        public string VersionNum
        {
            get => _versionNum;
            init
            {
                if (string.Equals(_versionNum, value, StringComparison.Ordinal))
                    return;
                _versionNum = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VersionNum)));
            }
        }
        public User UserInfo{ get; }

        /// <summary>
        /// True by default, so closing the shell ends the process. Only ShowLogoutViewAsync and
        /// OnTIMKickedOfflineNotifyEvent set it to false, and each does so after opening the login
        /// window.
        /// </summary>
        private bool _isShutDown=true;
        public ShellViewModel(IEnumerable<IShellModule> items, 
            ILifetimeScope lifetimeScope,IWindowManager windowManager,IEventAggregator eventAggregator, 
            IObjectMapper objectMapper, CacheAccessor cacheAccessor,
            TimMessageWorkerThread timMessageWorkerThread,
            User user,
            TimConfig timConfig,
            MessageMediator messageMediator,
            IDeviceRepository deviceRepository,IConfiguration configuration,
            IRemotelyRepository remotelyRepository,
            IConduitRepository conduitRepository,
            FenbeDorSignalrSDK fenbeDorSignalrSDK)
        {
            // Modules are ordered by ascending Index; OnActivateAsync makes the first of them the
            // active item.
            Items.AddRange(items.OrderBy(t=>t.Index));
            _lifetimeScope = lifetimeScope;
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _objectMapper = objectMapper;
            _cacheAccessor = cacheAccessor;
            _timMessageWorkerThread = timMessageWorkerThread;
            _messageMediator = messageMediator;
            _deviceRepository=deviceRepository;
            _timConfig = timConfig;
            UserInfo = user;
            _configuration = configuration;
            _remotelyRepository = remotelyRepository;
            _conduitRepository = conduitRepository;
            _fenbedorSignalrService = fenbeDorSignalrSDK;

            // 读取配置
            var revision = configuration.GetValue<int>("Revision");
            // The configured integer is cast to RevisionEnum without a range check. GetValue
            // returns 0 when the key is missing, so the result is (RevisionEnum)0. The value goes
            // both to the static ConfigConsts.Revision and to this instance.
            ConfigConsts.Revision = (RevisionEnum)revision;
            Revision = (RevisionEnum)revision;

            // This is null when the key is missing from configuration.
            VersionNum = configuration.GetValue<string>("VersionNum");
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {

            // Login is only requested here; its result comes back later through
            // OnTIMLoginCallback. Subscribing on the UI thread makes HandleAsync show toasts on
            // the dispatcher thread.
            InitTim();
            AddListeners();
            _eventAggregator.SubscribeOnUIThread(this);

            // With no modules, FirstOrDefault gives null as the item to activate.
            await ActivateItemAsync(Items.FirstOrDefault());

            await _fenbedorSignalrService.InitAsync();
            await base.OnActivateAsync(cancellationToken);

            // This is started after base activation and is not awaited, so activation does not
            // wait for pending records to be sent.
            LocalMeetRecordOperation();

        }
        /// <summary>
        /// Signs out of the chat SDK and removes subscriptions before any exit. If _isShutDown is
        /// still true, the process ends here, so the base deactivation only runs after a logout
        /// or a kick offline that reopens the login window.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            //离开连接web网站ws
            await _fenbedorSignalrService?.UnInitAsync();

            // The SDK session and listeners are torn down before the exit check, so they are
            // released even when the process ends at Environment.Exit.
            await LogoutAsync();
            RemoveListeners();
            _eventAggregator.Unsubscribe(this);

            if (_isShutDown)
            {
                Environment.Exit(0);
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        #region Mdiator event
        private void AddListeners()
        {
            // The same handler must be passed to RemoveListeners in OnDeactivateAsync so that
            // removal matches this registration.
            _messageMediator.AddListener<string, CustomConsultationInfo>(MessageEventType.AcceptConRequestEvent, OnAcceptConRequest);
        }
        private void RemoveListeners() 
        {
            _messageMediator.RemoveListener<string, CustomConsultationInfo>(MessageEventType.AcceptConRequestEvent, OnAcceptConRequest);
        }
       
        /// <summary>
        /// The first entry of VideoId is used as the device id; a null or empty list gives null and
        /// leads to a warning toast. On success the device is mapped to a DeviceModel, and any open
        /// remote-control window is asked to close. The new one is then opened as a modal dialog,
        /// so this handler waits until that dialog is closed.
        /// </summary>
        private async Task OnAcceptConRequest(string timIdentify, CustomConsultationInfo customConsultationInfo)
        {
            var deviceId = customConsultationInfo.VideoId?.FirstOrDefault();
            if (deviceId==null)
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("远程设备为空!", MessageIcon.Warn));
                return;
            }
            var result = await _deviceRepository.GetDeviceInfo(deviceId.Value);
            if (result.IsSuccess)
            {
                var deviceModel = _objectMapper.Map<Device, DeviceModel>(result.Data);
                await _messageMediator.DispathMessageAsync(MessageEventType.CloseRemoteControlEvent, true);
                // A fixed 500 ms pause separates closing the previous remote-control window from
                // opening the next one.
                await Task.Delay(500);
                // Autofac matches NamedParameter by constructor parameter name, so
                // RemoteControlViewModel must have a parameter named "model".
                var vm = _lifetimeScope.Resolve<RemoteControlViewModel>(new NamedParameter("model", deviceModel));
                vm.PassiveEnterRoom(customConsultationInfo);
                await _windowManager.ShowDialogAsync(vm);
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("获取设备列表失败!", MessageIcon.Error));
            }
            
        }
        #endregion
        #region Logout

        /// <summary>
        /// Only a dialog result of true logs out; false or null leaves the shell open. The login
        /// window is opened before _isShutDown is cleared and the shell closes, so
        /// OnDeactivateAsync does not exit the process under it.
        /// </summary>
        public async Task ShowLogoutViewAsync()
        {
            var vm= _lifetimeScope.Resolve<LogoutViewModel>();
            var result=await _windowManager.ShowDialogAsync(vm);
            if (result==true)
            {
                var vm1 = _lifetimeScope.Resolve<LoginViewModel>();
                await _windowManager.ShowWindowAsync(vm1);
                _isShutDown = false;
                await TryCloseAsync();
            }
        }
        #endregion
        #region Tim
        /// <summary>
        /// Callbacks are assigned, the worker thread started and login requested only when SDK
        /// initialisation returns code 0. On any other code the shell stays open with no chat
        /// session and no message shown.
        /// </summary>
        private void InitTim()
        {
            if (TImSdkService.GetInstance.InitTImSdk(_timConfig.SdkAppId).Code == 0)
            {
                TImSdkService.GetInstance.tIMLoginCallabck = this;
                TImSdkService.GetInstance.tIMKickedOfflineCallabck = this;
                TImSdkService.GetInstance.tIMProfileCallback = this;
                TImSdkService.GetInstance.tIMRelationShipCallabck = this;
                TImSdkService.GetInstance.tIMsgCallback = this;
                TImSdkService.GetInstance.tIMConvCallback = this;
                TImSdkService.GetInstance.tIMGroupCallback = this;

                _timMessageWorkerThread.StartThread();
                TImSdkService.GetInstance.GetTIMGetSDKVersion();
                TImSdkService.GetInstance.Login(UserInfo.TimIdentifier, _timConfig.UserSign);
            }
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        private async Task LogoutAsync()
        {
            TImSdkService.GetInstance.TIMLogout();
            TImSdkService.GetInstance.UnInitTImSdk();
            _timMessageWorkerThread.UnInit();
            await Task.CompletedTask;
        }
        #endregion
        #region Tim CallBack
        /// <summary>
        /// Code 0 means success. It then requests the user's own profile tagged ModelEnum.SELF,
        /// which GetUserProfileList recognises by that mode, plus the local conversation and friend
        /// lists. Any other code closes the shell, and since _isShutDown is still true, that ends
        /// the process.
        /// </summary>
        public async void OnTIMLoginCallback(uint code, string desc)
        {
            if (code == 0)
            {
                TImSdkService.GetInstance.TIMProfileGetUserProfileList(new string[] { UserInfo.TimIdentifier }, true, (int)ModelEnum.SELF);
                TImSdkService.GetInstance.TIMConvGetLocalConvList();
                TImSdkService.GetInstance.TIMFriendshipGetFriendProfileList();
            }
            else
            {
                await TryCloseAsync();
            }
        }

        public async void OnTIMUserSigExpiredCallback()
        {
        }

        /// <summary>
        /// The login window opens before the shell closes. Clearing _isShutDown, as a logout
        /// does, keeps OnDeactivateAsync from ending the process under that window.
        /// </summary>
        public async void OnTIMKickedOfflineNotifyEvent()
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("该账号已在另一地点登录", MessageIcon.Error));

            var vm1 = _lifetimeScope.Resolve<LoginViewModel>();
            await _windowManager.ShowWindowAsync(vm1);
            _isShutDown = false;
            await TryCloseAsync();
        }
        #endregion
        #region Tim Message
        /// <summary>
        /// Incoming messages are only queued on the worker thread here, not handled on the SDK
        /// callback.
        /// </summary>
        public void OnTIMRecvNewMsg(List<Message> messInfo)
        {
            _timMessageWorkerThread.AddMessage(messInfo);
        }

        public void OnTIMMsgGetMsgList(List<Message> messInfos)
        {
          
        }
        #endregion
        #region Tim Conv
        /// <summary>
        /// 新建或移除对话
        /// </summary>
        /// <param name="tIMConvEvent"><see cref="TIMConvEvent.TIM_CONV_ADD"/> 新建
        /// <see cref="TIMConvEvent.TIM_CONV_DEL"/> 移除</param>
        /// <param name="list"></param>
        public void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list)
        {
            bool includeLastMessage = true;//测试阶段默认带lastmessage
            // The dispatch is not awaited, so this callback returns before listeners have handled
            // the conversation change.
            _messageMediator.DispathMessageAsync(tIMConvEvent, list,includeLastMessage);
        }

        public void OnIMConvCreateCallBack(ConvInfo convInfo)
        {
        }
        #endregion
        #region Group
        /// <summary>
        /// The model value picks the branch. SELF updates UserInfo from the first profile, so the
        /// list needs at least one entry. FRIEND appends the mapped profiles to the friend cache
        /// (skipped if it is null) and publishes AddFriendSuccessMsg. PROFILE forwards the list
        /// through the mediator. Any other value is ignored.
        /// </summary>
        public async void GetUserProfileList(List<UserProfile> userProfiles, int model)
        {
            if (model == (int)ModelEnum.SELF)
            {
                var self = userProfiles[0];
                UserInfo.Update(self);
            }else if (model == (int)ModelEnum.FRIEND)
            {
                var users = _objectMapper.Map<List<UserProfile>, List<UserProfileInfoEntity>>(userProfiles);
                _cacheAccessor.AllFriends?.AddRange(users);
                await _eventAggregator.PublishOnUIThreadAsync(new AddFriendSuccessMsg(users));
            }
            else if (model == (int)ModelEnum.PROFILE)
            {
                  await _messageMediator.DispathMessageAsync(EventBusType.GetMeetingProfile, userProfiles);
            }
        }

        /// <summary>
        /// Replaces the whole cached friend list; if AllFriends is null, nothing is stored.
        /// </summary>
        public void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles)
        {
            var friends = _objectMapper.Map<List<FriendProfile>, List<UserProfileInfoEntity>>(friendProfiles);
            _cacheAccessor.AllFriends?.Clear();
            _cacheAccessor.AllFriends?.AddRange(friends);
        }

        /// <summary>
        /// Only a non-empty pendency array replaces the cached invites. A null page, a null array
        /// or an empty array leaves the earlier invites in place.
        /// </summary>
        public async void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage)
        {
            if (pendencyPage != null && pendencyPage?.Pendency_Page_Pendency_Info_Array != null)
            {
                if (pendencyPage.Pendency_Page_Pendency_Info_Array.Count > 0)
                {
                    var invites = _objectMapper.Map<List<FriendAddPendencyInfo>, List<UserProfileRequestEntity>>(pendencyPage.Pendency_Page_Pendency_Info_Array);
                    _cacheAccessor.Iinvites.Clear();
                    _cacheAccessor.Iinvites.AddRange(invites);
                }
            }
        }

        public void OnTIMGroupGetGroupInfoList(List<GroupDetailInfo> groupDetailInfos)
        {
        }

        #endregion
      
        /// <summary>
        /// Runs on a background task and is not awaited, so errors here never reach the caller.
        /// Each stored local record is sent to CloseErrorMeet with its Id and TotalTime, then removed
        /// once the server has answered (a refusal means the meeting has already ended).
        /// </summary>
        private void LocalMeetRecordOperation() 
        {
            Task.Run(async () => 
            {
                var repository= _lifetimeScope.Resolve<LocalMeetRecorRepository>();
                var records=await repository.GetLocalMeetRecords(UserInfo.UserId.Value);
                foreach (var item in records)
                {
                  
                    var meetResult = await _conduitRepository.CloseErrorMeet(item.Id, item.TotalTime);
                    await repository.Delete(item.Id);
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread because of SubscribeOnUIThread. It shows a non-modal toast and
        /// returns without waiting for it to hide.
        /// </summary>
        public async Task HandleAsync(ToastMsg message, CancellationToken cancellationToken)
        {
            MessageWindow.Show(message.Message, message.Icon);
            await Task.CompletedTask;
        }
    }
}
