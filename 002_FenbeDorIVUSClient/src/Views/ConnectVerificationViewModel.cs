/*
 * Dialog view model that checks a device code and verification code against the device repository
 * and closes with the outcome. Connect raises IsBusy around the check. On success it stores the
 * returned DeviceId and closes the dialog with true. On failure it publishes an error toast
 * through the event aggregator and closes with false. The caller reads DeviceId and
 * VerificationCode after the dialog returns. Each property raises a change notification only when
 * its value actually changes.
 */
using System.ComponentModel;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views;

public class ConnectVerificationViewModel : Screen, ITransientDependency
{
    private readonly IDeviceRepository _deviceRepository;
    private readonly IEventAggregator _eventAggregator;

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

    private string _verificationCode;
    public string VerificationCode
    {
        get => _verificationCode;
        set
        {
            if (string.Equals(_verificationCode, value, StringComparison.Ordinal))
            {
                return;
            }

            _verificationCode = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(VerificationCode)));
        }
    }

    private long? _deviceId;
    public long? DeviceId
    {
        get => _deviceId;
        set
        {
            if (Nullable.Equals(_deviceId, value))
            {
                return;
            }

            _deviceId = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeviceId)));
        }
    }

    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            if (_isBusy == value)
            {
                return;
            }

            _isBusy = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBusy)));
        }
    }

    /// <summary>
    /// Autofac resolves this view model by parameter name, and the caller passes a named deviceCode
    /// argument, so renaming deviceCode breaks that resolve. verificationCode is left null there,
    /// so the input starts empty.
    /// </summary>
    public ConnectVerificationViewModel(IEventAggregator eventAggregator, IDeviceRepository deviceRepository, string deviceCode, string? verificationCode = null)
    {
        DisplayName = "连接验证码";

        DeviceCode = deviceCode;
        VerificationCode = verificationCode;
        _deviceRepository = deviceRepository;
        _eventAggregator = eventAggregator;
    }

    public async Task Connect()
    {
        IsBusy = true;
        // VerificationCode is sent exactly as the user typed it and may still be null if nothing
        // was entered.
        var result = await _deviceRepository.CheckDevicePwd(DeviceCode, VerificationCode);
        IsBusy = false;

        if (result.IsSuccess)
        {
            // DeviceId is set before the dialog closes because the caller reads it only after
            // ShowDialogAsync returns true.
            DeviceId = result.Data.DeviceId;
            await TryCloseAsync(true);
        }
        else
        {
            // A failed check closes the dialog instead of keeping it open for another try. The
            // caller sees false and does not go on to open a session.
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("校验失败，请重试", MessageIcon.Error));
            await TryCloseAsync(false);
        }
    }
}
