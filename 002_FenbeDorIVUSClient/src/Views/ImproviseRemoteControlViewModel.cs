/*
 * Shell module screen that starts a remote-control session from a device code. Submit checks the
 * code with the device repository, then shows the verification dialog, and passes the dialog's
 * device ID and verification code to Open. Open loads the device, maps it to a DeviceModel,
 * creates a room through the conduit repository and shows the remote-control dialog. After that
 * dialog closes, Open saves the device to the recent-device list with the current user and
 * verification code. A failed code check or device lookup shows an error toast and stops. A failed
 * room creation returns without showing anything or saving.
 */
using System.ComponentModel;
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Core;
using Volo.Abp.ObjectMapping;

namespace FenbeDor.IVUS.Client.Views;

public class ImproviseRemoteControlViewModel : Screen, IShellModule,IHaveIndex,IHaveIcon
{
    private int _index = 1;

    public int Index
    {
        get => _index;
        set
        {
            if (_index == value)
            {
                return;
            }

            _index = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    private string _icon = "\uE6CF";

    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal))
            {
                return;
            }

            _icon = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Icon)));
        }
    }

    private readonly IDeviceRepository _deviceRepository;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    private readonly IRemotelyRepository _remotelyRepository;
    private readonly IEventAggregator _eventAggregator;
    private readonly IObjectMapper _objectMapper;
    private readonly IRecentlyDeviceRepository _recentlyDeviceRepository;
    private readonly User _user;

    private readonly IConduitRepository _conduitRepository;

    private readonly WebSocketHelper _websocketHelper;

    public ImproviseRemoteControlViewModel(
        IDeviceRepository deviceRepository,
        ILifetimeScope lifetimeScope,
        IWindowManager windowManager,
        IRemotelyRepository remotelyRepository,
        IEventAggregator eventAggregator,
        IObjectMapper objectMapper,
        IRecentlyDeviceRepository recentlyDeviceRepository,
        User user,
        IConduitRepository conduitRepository,
        WebSocketHelper webSocketHelper)
    {
        DisplayName = "远程协助";
        _deviceRepository = deviceRepository;
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
        _remotelyRepository = remotelyRepository;
        _eventAggregator = eventAggregator;
        _objectMapper = objectMapper;
        _recentlyDeviceRepository = recentlyDeviceRepository;
        _user = user;
        _conduitRepository = conduitRepository;
        _websocketHelper = webSocketHelper;
    }

    private string _deviceCode;

    public string DeviceCode
    {
        get => _deviceCode;
        set
        {
            if (string.Equals(_deviceCode, value, StringComparison.Ordinal))
            {
                return;
            }

            _deviceCode = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeviceCode)));
        }
    }

    public async Task Submit()
    {
        var codeResult = await _deviceRepository.CheckDeviceCode(DeviceCode);
        if (!codeResult.IsSuccess)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(codeResult.StatusMessage, MessageIcon.Error));
            return;
        }

        // The dialog is resolved through the lifetime scope so its other constructor dependencies
        // are injected. Only deviceCode is supplied, matched by parameter name.
        var connect = _lifetimeScope.Resolve<ConnectVerificationViewModel>(new NamedParameter("deviceCode", DeviceCode));

        var result = await _windowManager.ShowDialogAsync(connect);

        // ShowDialogAsync returns a bool?, so both false and null count as not verified and end
        // the flow.
        if (result == true)
        {
            // A true result with no DeviceId still stops here rather than opening a session with
            // an unknown device.
            if (!connect.DeviceId.HasValue)
            {
                return;
            }
            await Open(connect.DeviceId.Value, connect.VerificationCode);
        }
    }

    private async Task Open(long deviceId, string? vertifyCode)
    {
        var deviceInfo = await _deviceRepository.GetDeviceInfo(deviceId);
        if (!deviceInfo.IsSuccess)
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(deviceInfo.StatusMessage, MessageIcon.Error));
            return;
        }

        var device = _objectMapper.Map<Device, DeviceModel>(deviceInfo.Data);

        // The room number is the local time of day as hours, minutes, seconds and milliseconds.
        // For example, 14:05:09.123 gives "140509123", which becomes 140509123. The largest
        // possible value, 235959999, fits in a uint.
        var ts = DateTime.Now;
        string tmp = ts.ToString("HHmmssfff");
        uint roomId =Convert.ToUInt32(tmp);
        // The room is created for this user and the device's owning user, tied to the device ID,
        // before any window opens.
        var createRoom = await _conduitRepository.CreateRoomAsync((long)_user.UserId, (long)device.UserId, (long)roomId, (long)device.DeviceId);
        if (createRoom.IsSuccess)
        {
            var meetUpTrace = createRoom.Data;
            // Autofac matches model, roomId and meetupId by name against the constructor
            // parameters of the resolved view model. roomId is passed as the uint, not the widened
            // long.
            var viewModel = _lifetimeScope.Resolve<RemoteControlViewModel>(new NamedParameter("model", device), new NamedParameter("roomId", roomId), new NamedParameter("meetupId", meetUpTrace.MeetupId));

            // The dialog is awaited, so the recent-device entry below is written only after the
            // session window closes, whatever its result.
            await _windowManager.ShowDialogAsync(viewModel);

            var recentlyDevice = _objectMapper.Map<DeviceModel, RecentlyDevice>(device);
            // The entry is tied to the signed-in user and keeps the verification code used, so it
            // can be shown against that user later.
            recentlyDevice.CurUserId = _user.UserId;
            recentlyDevice.VertifyCode = vertifyCode;
            await _recentlyDeviceRepository.Add(recentlyDevice);
        }
    }
}
