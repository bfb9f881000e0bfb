/*
 * Lists the current user's authorized devices and recently connected devices, filters both lists
 * by a throttled search key, and opens remote-control sessions on double-click. Activation loads
 * local remarks first, then authorized devices, then recent devices, because the recent list takes
 * names and remarks from the authorized list. Deactivation disposes the search subscription,
 * removes the message listener and empties the lists. Opening a device validates it, makes sure a
 * TIM friendship exists with the device's user, creates a room on the server, shows the
 * remote-control dialog, and then records the device as recently used.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Contracts;
using IDeviceRepository = FenbeDor.IVUS.ApiServices.IDeviceRepository;
using IEventAggregator = Caliburn.Micro.IEventAggregator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FenbeDor.IVUS.Core;
using Volo.Abp.ObjectMapping;
using TIM;
using Microsoft.Extensions.Logging;
using DynamicData.Binding;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// 设备授权视图模型
/// </summary>
public class DeviceListViewModel : Screen, IShellModule, IHaveIndex, IHaveIcon
{
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IEventAggregator _eventAggregator;
    private readonly IWindowManager _windowManager;
    private readonly FenbeDor.IVUS.ApiServices.IDeviceRepository _deviceRepository;
    private readonly IObjectMapper _objectMapper;
    private readonly IRecentlyDeviceRepository _recentlyDeviceRepository;
    private readonly IDeviceRemarkRepository _deviceRemarkRepository;
    private readonly IRemotelyRepository _remotelyRepository;
    private readonly MessageMediator _messageMediator;
    private readonly CacheAccessor _cacheAccessor;
    private readonly IConduitRepository _conduitRepository;
    /// <summary>
    /// Resolved from the lifetime scope in the constructor. Every load and save reads UserId.Value,
    /// so a user without an id makes those calls throw.
    /// </summary>
    private readonly User _user;
    private readonly ILogger<DeviceListViewModel> _logger;
    private readonly WebSocketHelper _websocketHelper;
    
    /// <summary>
    /// Handle for the throttled search subscription. It is created on each activation and disposed
    /// on deactivation, so at most one subscription runs while the screen is active.
    /// </summary>
    private IDisposable _filterKeyDisposable;

    /// <summary>
    /// Per-user remarks that GetDataSource refreshes before either list is built. They fill
    /// LocalRemark on authorized devices and on recent devices that are not authorized.
    /// </summary>
    private IEnumerable<LocalDeviceRemark> _localDeviceRemarks;
    public DeviceListViewModel(ILifetimeScope lifetimeScope,
        IEventAggregator eventAggregator,
        IWindowManager windowManager,
        IDeviceRepository deviceRepository,
        IObjectMapper objectMapper,
        MessageMediator messageMediator,
        CacheAccessor cacheAccessor,
        IRecentlyDeviceRepository recentlyDeviceRepository,
        IRemotelyRepository remotelyRepository,
        IDeviceRemarkRepository deviceRemarkRepository,
        IConduitRepository conduitRepository,
        ILogger<DeviceListViewModel> logger,
        WebSocketHelper webSocketHelper)
    {
        DisplayName = "设备列表";
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        _eventAggregator = eventAggregator;
        _deviceRepository = deviceRepository;
        _objectMapper = objectMapper;
        // The user comes from the scope, not from a constructor parameter, so it is whatever User
        // instance that scope holds when the view model is built.
        _user = _lifetimeScope.Resolve<User>();
        _messageMediator = messageMediator;
        _cacheAccessor = cacheAccessor;
        _recentlyDeviceRepository = recentlyDeviceRepository;
        _remotelyRepository = remotelyRepository;
        _deviceRemarkRepository = deviceRemarkRepository;
        _conduitRepository = conduitRepository;
        _logger = logger;
        _websocketHelper = webSocketHelper;
    }



    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        // Awaited before the search subscription is set up, so searches only run against loaded
        // lists.
        await GetDataSource();

        // Fire-and-forget request for incoming pending friendship requests. It is not awaited, so
        // activation does not wait for it, and its result is not used here.
        _ = Task.Run(() => TImSdkService.GetInstance.TIMFriendshipGetPendencyList(0, TIMFriendPendencyType.TIM_PENDENCY_TYPE_COME_IN));

        // Shows or hides the new-apply-device tip whenever a NewApplyDevice message arrives. The
        // matching removal in OnDeactivateAsync stops repeated activations from adding duplicate
        // listeners.
        _messageMediator.AddListener<bool>(MessageEventType.NewApplyDevice, OnNewApplyDeviceTipChanged);

        await base.OnActivateAsync(cancellationToken);
        // The search subscription starts only after the data has loaded, so the first value it
        // emits filters a populated list. The 250 ms throttle runs Search once typing pauses, on
        // the UI thread, where a refresh clears and refills the lists.
        _filterKeyDisposable = this.WhenValueChanged(t => t.InputSearchKey)
            .Throttle(TimeSpan.FromMilliseconds(250))
            .Subscribe(searchStr => Execute.OnUIThread(() => Search(searchStr)));

    }


    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // The subscription is disposed before InputSearchKey is reset below, so clearing the key
        // does not start a throttled Search on the emptied lists.
        _filterKeyDisposable?.Dispose();
        _messageMediator.RemoveListener<bool>(MessageEventType.NewApplyDevice,OnNewApplyDeviceTipChanged);
        AllDataSource.Clear();
        DataSource.Clear();
        RecentlySource.Clear();
        InputSearchKey = string.Empty;
        await base.OnDeactivateAsync(close, cancellationToken);
    }

    private int _index;

    public int Index
    {
        get => _index;
        set
        {
            // Skips the notification when the value is unchanged. The other properties follow the
            // same pattern, so bindings refresh only on real changes.
            if (_index == value)
                return;

            _index = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    private string _icon = "\ue6ad";

    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal))
                return;

            _icon = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Icon)));
        }
    }

    private bool _isShowApplyDeviceTip = false;
    public bool IsShowApplyDeviceTip
    {
        get => _isShowApplyDeviceTip;
        set
        {
            if (_isShowApplyDeviceTip == value)
                return;
            _isShowApplyDeviceTip = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowApplyDeviceTip)));
        }
    }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    private string _inputSearchKey;

    public string InputSearchKey
    {
        get => _inputSearchKey;
        set
        {
            if (string.Equals(_inputSearchKey, value, StringComparison.Ordinal))
                return;

            _inputSearchKey = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputSearchKey)));
        }
    }

    /// <summary>
    /// Full authorized list as loaded from the server. DataSource is the filtered copy that the
    /// view shows.
    /// </summary>
    private BindableCollection<DeviceModel> _allDataSource = new();

    public BindableCollection<DeviceModel> AllDataSource
    {
        get => _allDataSource;
        set
        {
            if (Equals(_allDataSource, value))
                return;

            _allDataSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AllDataSource)));
        }
    }

    private BindableCollection<DeviceModel> _dataSource = new();

    /// <summary>
    /// 经过搜索的数据来源
    /// </summary>
    public BindableCollection<DeviceModel> DataSource
    {
        get => _dataSource;
        set
        {
            if (Equals(_dataSource, value))
                return;

            _dataSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataSource)));
        }
    }

    /// <summary>
    /// Full recent list. RecentlySource is the filtered copy that the view shows.
    /// </summary>
    private BindableCollection<RecentlyDevice> _allRecentlySource = new();

    public BindableCollection<RecentlyDevice> AllRecentlySource
    {
        get => _allRecentlySource;
        set
        {
            if (Equals(_allRecentlySource, value))
                return;

            _allRecentlySource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AllRecentlySource)));
        }
    }

    private BindableCollection<RecentlyDevice> _recentlySource = new();

    /// <summary>
    /// 经过搜索的数据来源
    /// </summary>
    public BindableCollection<RecentlyDevice> RecentlySource
    {
        get => _recentlySource;
        set
        {
            if (Equals(_recentlySource, value))
                return;

            _recentlySource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(RecentlySource)));
        }
    }

    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value)
                return;

            _isBusy = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBusy)));
        }
    }


    /// <summary>
    /// Listener for the NewApplyDevice message. The flag it carries decides whether the tip is
    /// visible.
    /// </summary>
    private async Task OnNewApplyDeviceTipChanged(bool flag)
    {
        IsShowApplyDeviceTip = flag;
        await Task.CompletedTask;
    }
    private async Task GetDataSource()
    {
        // Order matters: remarks first, then authorized devices, which read them, then recent
        // devices, which read both.
        _localDeviceRemarks = await _deviceRemarkRepository.GetRemarkList(_user.UserId.Value);
        await GetAuthedSource();
        await GetRecentlySource();
    }
    /// <summary>
    /// 加载最近连接数据
    /// </summary>
    /// <returns></returns>
    private async Task GetRecentlySource()
    {
        // Cleared at the start of each load, so repeated refreshes do not pile up entries.
        AllRecentlySource.Clear();

        var result = (await _recentlyDeviceRepository.GetRecentlyDevice(_user.UserId.Value, 3)).ToList();

        if (result != null)
        {
            result.ForEach(d =>
            {
                // A recent device that also appears in the authorized list takes that entry's
                // name, remark, remote URL and code and is marked IsAuthed. ValidateDevice relies
                // on that flag to skip the verification dialog.
                var auth = AllDataSource.FirstOrDefault(x => x.DeviceId == d.DeviceId);
                if (auth != null)
                {
                    d.Name = auth.Name;
                    d.LocalRemark = auth.LocalRemark;
                    d.RealRemoteUrl = auth.RealRemoteUrl;
                    d.DeviceId = auth.DeviceId;
                    d.Code = auth.Code;
                    d.IsAuthed = true;
                }
                else
                {
                    // Recent devices that are not authorized only get a remark from the local
                    // remark list. Their other fields stay as stored.
                    var localRemark = _localDeviceRemarks?.FirstOrDefault(x => x.DeviceId == d.DeviceId);
                    d.LocalRemark = localRemark?.Remark;
                }
                d.CurUserId = _user.UserId;
            });
            AllRecentlySource.AddRange(result);
            // The shown list is a new collection copied from the full one, so filtering can
            // replace it without touching AllRecentlySource.
            RecentlySource = new BindableCollection<RecentlyDevice>(AllRecentlySource);
        }
        else
        {
            RecentlySource.Clear();
        }

    }
    /// <summary>
    /// 授权设备
    /// </summary>
    /// <returns></returns>
    private async Task GetAuthedSource()
    {
        AllDataSource.Clear();
        var result = await _deviceRepository.GetAuthedDevices(_user.UserId.Value);

        // When the call fails or returns no data, only the shown list is cleared. AllDataSource is
        // already empty from the Clear above.
        if (result.IsSuccess && result.Data != null)
        {
            foreach (var d in result.Data.Devices)
            {
                var model = _objectMapper.Map<Device, DeviceModel>(d);

                // Attaches this user's local remark by device id. A device with no saved remark
                // gets a null LocalRemark.
                var localRemark = _localDeviceRemarks.FirstOrDefault(d => d.DeviceId == model.DeviceId);
                model.LocalRemark = localRemark?.Remark;

                AllDataSource.Add(model);
            }
            // A fresh copy becomes the shown list, which resets any filter that was applied
            // earlier.
            DataSource = new BindableCollection<DeviceModel>(AllDataSource);
        }
        else
        {
            DataSource.Clear();
        }

    }
    /// <summary>
    /// 打开远程控制窗口
    /// </summary>
    /// <param name="model"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public async Task OpenRemoteControl(DeviceModel model, MouseButtonEventArgs e)
    {
        // Only double-clicks open a device. Single clicks fall through and do nothing.
        if (e.ClickCount >= 2)
        {
            IsBusy = true;
            var validate = await ValidateDevice(model);
            if (validate)
            {
                // The busy flag is cleared before Open, which waits for the remote-control dialog
                // to close, so the busy indicator does not stay up for the whole session.
                IsBusy = false;
                await Open(model);
            }
            IsBusy = false;
        }
    }
    /// <summary>
    /// 打开远程控制窗口
    /// </summary>
    /// <param name="model"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public async Task OpenRemoteControlFromRecently(RecentlyDevice model, MouseButtonEventArgs e)
    {
        if (e.ClickCount >= 2)
        {
            IsBusy = true;
            var validate = await ValidateDevice(model);
            if (validate)
            {
                IsBusy = false;
                await Open(model);
            }
            IsBusy = false;
        }
    }
    /// <summary>
    /// 判断设备是否授权
    /// </summary>
    /// <param name="deviceModel"></param>
    /// <returns></returns>
    private async Task<bool> ValidateDevice(DeviceModel deviceModel)
    {
        // Returns false with an error toast for a null model or an empty code. Otherwise it
        // chooses a path based on whether the model is a recent device and whether it is
        // authorized.
        if (deviceModel == null)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设备错误", MessageIcon.Error));
            return false;
        }
        if (string.IsNullOrEmpty(deviceModel.Code))
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("设备码不可为空", MessageIcon.Error));
            return false;
        }
        // Authorized models, and recent ones flagged IsAuthed, go through the server authorization
        // check. Unauthorized recent devices must pass the device-code check and then a
        // verification dialog.
        var rd = deviceModel as RecentlyDevice;
        if (rd!=null)
        {
            if (rd.IsAuthed)
            {
                return await ValidateDevice(_eventAggregator,_deviceRepository, _remotelyRepository, rd);
            }
            else
            {
                var checkCodeResult = await _deviceRepository.CheckDeviceCode(rd.Code);
                if (checkCodeResult.IsSuccess)
                {
                    // The dialog is given the recent device's code and its stored verification
                    // code.
                    var connect = _lifetimeScope.Resolve<ConnectVerificationViewModel>(new NamedParameter("deviceCode", rd.Code),
                        new NamedParameter("verificationCode", rd.VertifyCode));
                    var dialogResult = await _windowManager.ShowDialogAsync(connect);
                    if (dialogResult == true)
                    {
                        // A confirmed dialog counts as valid only if it produced a device id. A
                        // cancelled dialog falls through to return false without a toast.
                        if (connect.DeviceId.HasValue)
                        {
                            return true;
                        }
                        await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("获取设备信息错误", MessageIcon.Error));
                        return false;
                    }
                }
                else
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(checkCodeResult.StatusMessage, MessageIcon.Error));
                }

                return false;
            }
        }
        return await ValidateDevice(_eventAggregator,_deviceRepository,_remotelyRepository, deviceModel);


    }

    /// <summary>
    /// 打开远程控制
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    private async Task Open(DeviceModel model)
    {
        try
        {
            // True means the device's user was already a friend. False means a friendship was
            // requested for this session, and only in that case does the after-close step run.
            var isCreatedRoom =await BeforeOpenRemoteControl(model.User.TimIdentifier);
            DateTime dt1 = DateTime.Now;
            // The room id is the local time of day as digits. For example, 14:03:07.125 gives
            // "140307125", which is 140307125. The largest possible value, 235959999, fits in a
            // uint.
            uint _guid= Convert.ToUInt32(dt1.ToString("HHmmssfff"));
            var roomResult = await _conduitRepository.CreateRoomAsync(_user.UserId.Value, model.UserId.Value, _guid, model.DeviceId.Value);
            if (roomResult.IsSuccess)
            {
                //打开控制
                var remoteControl = _lifetimeScope.Resolve<RemoteControlViewModel>(
                    new NamedParameter("model", model),
                    new NamedParameter("roomId", _guid),
                    new NamedParameter("meetupId", roomResult.Data.MeetupId));
                // Waits until the remote-control dialog closes. The recent-device record is
                // written only after the session ends.
                await _windowManager.ShowDialogAsync(remoteControl);
               

                // Records the opened device as a recent device for this user. A model that was
                // already a recent device keeps its verification code for the next unauthorized
                // open.
                var newRemoteControlDevice = _objectMapper.Map<DeviceModel, RecentlyDevice>(model) ;
                if (model is RecentlyDevice oldModel)
                {
                    newRemoteControlDevice.VertifyCode = oldModel.VertifyCode;
                }
                newRemoteControlDevice.CurUserId = _user.UserId;

                await _recentlyDeviceRepository.Add(newRemoteControlDevice);
                // Reloads the recent list so the new entry appears. The search key is not
                // reapplied here.
                await GetRecentlySource();
                if (!isCreatedRoom)
                {
                    await AfterCloseRemoteControl(model.User.TimIdentifier);
                }
                
            }


        }
        catch (Exception e)
        {
            // Any exception from friendship setup, room creation or the dialog is shown as a toast
            // and logged, so it does not reach the caller.
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(e.Message, MessageIcon.Error));
            _logger.LogException(e);
        }
     

    
    }
    /// <summary>
    /// 过滤搜索的设备信息
    /// </summary>
    /// <param name="searchStr"></param>
    private void Search(string searchStr)
    {
        if (AllDataSource == null)
        {
            return;
        }
        // An empty or null key restores both shown lists as full copies.
        if (string.IsNullOrEmpty(searchStr))
        {
            //无搜索条件时，搜索所有数据（已授权的）
            DataSource = new BindableCollection<DeviceModel>(AllDataSource);
            RecentlySource = new BindableCollection<RecentlyDevice>(AllRecentlySource);
        }
        else
        {
            // Matches are case-sensitive substring matches on name, local remark (when present) or
            // code. For example, the key "ab" matches the name "Lab-1" but not "LAB-1".
            var search = AllDataSource?.Where(d => d.Name.Contains(searchStr) || (!string.IsNullOrEmpty(d.LocalRemark) && d.LocalRemark.Contains(searchStr)) || d.Code.Contains(searchStr)).ToList();
            var recentlySearch = AllRecentlySource?.Where(d => d.Name.Contains(searchStr) || (!string.IsNullOrEmpty(d.LocalRemark) && d.LocalRemark.Contains(searchStr)) || d.Code.Contains(searchStr)).ToList();

            // New collections replace the shown lists, while the full lists stay untouched for the
            // next search.
            DataSource = new BindableCollection<DeviceModel>(search);
            RecentlySource = new BindableCollection<RecentlyDevice>(recentlySearch);
        }

    }
    /// <summary>
    /// 展示操作方法窗口
    /// </summary>
    public async Task ShowHowToAddDeviceViewAsync()
    {
        // Shows a fixed help message box over this view. The method finishes as soon as the box
        // call returns.
        FenbeDorMessageBox.ShowMessage("",
            "  立即拨打【10000000000】    \r\n    客服帮您一步完成设备添加！", this.GetView());
        await Task.CompletedTask;
    }

    private async Task<bool> BeforeOpenRemoteControl(string idenitifer)
    {
        // Checks the cached friend list by identifier. A match means no friendship request is
        // needed.
        if (_cacheAccessor.AllFriends.Exists(d => d.Idenitifer == idenitifer))
        {
            return true;
        }
        else
        {
            // Requests a two-way friendship with the device's user on a worker thread. A failure
            // is only logged, and opening continues.
            var frientApplyParam = new FriendshipAddFriendParam(idenitifer, null, "ETouch临时好友");
            frientApplyParam.FriendType = TIMFriendType.FriendTypeBoth;
            var res = await Task.Run(() => TImSdkService.GetInstance.TIMFriendshipAddFriend(frientApplyParam));
            if (res.Code != (int)TIMErrorCode.TIM_SUCC)
            {
                _logger.LogError("关系预处理失败");
            }
        }
        return false;
    }

    private async Task AfterCloseRemoteControl(string idenitifer)
    {

    }
    /// <summary>
    /// 修改设备备注
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public async Task ModifyDeviceRemark(DeviceModel model)
    {
        // The remark dialog opens pre-filled with the device name and its current local remark.
        var modifyRemark = _lifetimeScope.Resolve<DeviceRemarkViewModel>(new NamedParameter("deviceName", model.Name), new NamedParameter("remark", model.LocalRemark));

        var dialogResult = await _windowManager.ShowDialogAsync(modifyRemark);
        if (dialogResult == true)
        {
            // Saves only when the dialog was confirmed and the remark actually changed. The model
            // is updated in place, so bound views show the new remark.
            if (model.LocalRemark != modifyRemark.Remark )
            {
                model.LocalRemark = modifyRemark.Remark;
                
                // The record id joins the user id and device id, so user 5 and device 12 give
                // "5|12". This gives one remark per user and device.
                await _deviceRemarkRepository.Add(new LocalDeviceRemark
                {
                    Id = $"{_user.UserId.Value}|{ model.DeviceId.Value}",
                    UserId = _user.UserId.Value,
                    DeviceId = model.DeviceId.Value,
                    Remark = model.LocalRemark
                });
            }
        }
    }
    public async Task RefreshAllData()
    {
            // Reloads remarks and both lists. Because fresh copies replace the shown lists, the
            // current search text stays in the box but is not applied until it changes.
            await GetDataSource();
           await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("已刷新", MessageIcon.Success));
    }

    /// <summary>
    /// Shared authorization check. It asks the server whether the device code is authorized, shows
    /// the server's status message as an error toast on failure, and returns the success flag.
    /// </summary>
    internal static async Task<bool> ValidateDevice(IEventAggregator eventAggregator, IDeviceRepository deviceRepository,IRemotelyRepository remotelyRepository, DeviceModel deviceModel)
    {
        var validate = await deviceRepository.CheckDeviceAuthed(deviceModel.Code);

        if (!validate.IsSuccess)
        {
            await eventAggregator.PublishOnUIThreadAsync(new ToastMsg(validate.StatusMessage, MessageIcon.Error));
        }

        return validate.IsSuccess;
    }
}
