/*
 * Manages audio devices, playback and microphone volume, and device tests for the basic settings
 * page, all through the shared TRTCCloudExtension.Instance. Activation lists speaker and
 * microphone devices, reselects the ones whose ids were saved in the INI file, reads the current
 * volumes and hooks the engine's test callbacks; deactivation unhooks them. Property setters only
 * hold values for binding. The Set methods must be called to push a volume or device to the
 * engine. The device setters also write the chosen id back to the INI file for the next
 * activation.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using System.ComponentModel;
using System.IO;
using TIM;

namespace FenbeDor.IVUS.Client.Views;

public class BasicSettingsViewModel : Screen, ISettingsModule, IHaveIndex
{
    private int index = 1;
    private int speakVolume;
    private int speakTestVolume;
    private int micVolume;
    private int micTestVolume;
    private List<TIMDevice> speakDeivces;
    private TIMDevice currentSpeak;
    private List<TIMDevice> micDevices;
    private TIMDevice currtentMic;
    private string mobile;
    private string password;
    private readonly IEventAggregator _eventAggregator;
    private readonly MessageMediator _messageMediator;
    private readonly User _userInfo;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            if (this.index == value)
            {
                return;
            }
            this.index = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    public int SpeakVolume
    {
        get
        {
            return this.speakVolume;
        }
        set
        {
            if (this.speakVolume == value)
            {
                return;
            }
            this.speakVolume = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SpeakVolume)));
        }
    }

    public int SpeakTestVolume
    {
        get
        {
            return this.speakTestVolume;
        }
        set
        {
            if (this.speakTestVolume == value)
            {
                return;
            }
            this.speakTestVolume = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SpeakTestVolume)));
        }
    }

    public int MicVolume
    {
        get
        {
            return this.micVolume;
        }
        set
        {
            if (this.micVolume == value)
            {
                return;
            }
            this.micVolume = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(MicVolume)));
        }
    }

    public int MicTestVolume
    {
        get
        {
            return this.micTestVolume;
        }
        set
        {
            if (this.micTestVolume == value)
            {
                return;
            }
            this.micTestVolume = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(MicTestVolume)));
        }
    }

    public List<TIMDevice> SpeakDeivces
    {
        get
        {
            return this.speakDeivces;
        }
        set
        {
            // List<T> does not override Equals, so this is a reference check: assigning a
            // different list instance always raises the change, even if it holds the same devices.
            if (object.Equals(this.speakDeivces, value))
            {
                return;
            }
            this.speakDeivces = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(SpeakDeivces)));
        }
    }

    public TIMDevice CurrentSpeak
    {
        get
        {
            return this.currentSpeak;
        }
        set
        {
            if (EqualityComparer<TIMDevice>.Default.Equals(this.currentSpeak, value))
            {
                return;
            }
            this.currentSpeak = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentSpeak)));
        }
    }

    public List<TIMDevice> MicDevices
    {
        get
        {
            return this.micDevices;
        }
        set
        {
            if (object.Equals(this.micDevices, value))
            {
                return;
            }
            this.micDevices = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(MicDevices)));
        }
    }

    public TIMDevice CurrtentMic
    {
        get
        {
            return this.currtentMic;
        }
        set
        {
            if (EqualityComparer<TIMDevice>.Default.Equals(this.currtentMic, value))
            {
                return;
            }
            this.currtentMic = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrtentMic)));
        }
    }

    public string Mobile
    {
        get
        {
            return this.mobile;
        }
        set
        {
            if (string.Equals(this.mobile, value, StringComparison.Ordinal))
            {
                return;
            }
            this.mobile = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Mobile)));
        }
    }

    public string Password
    {
        get
        {
            return this.password;
        }
        set
        {
            if (string.Equals(this.password, value, StringComparison.Ordinal))
            {
                return;
            }
            this.password = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Password)));
        }
    }

    public BasicSettingsViewModel(IEventAggregator eventAggregator, MessageMediator messageMediator, User user, ILifetimeScope lifetimeScope, IWindowManager windowManager)
    {
        DisplayName = "基础设置";
        this._eventAggregator = eventAggregator;
        this._messageMediator = messageMediator;
        this._userInfo = user;
        this._lifetimeScope = lifetimeScope;
        this._windowManager = windowManager;
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        InitUserInfo(_userInfo);
        var saveSpeakId = INIHelper.Read(ConfigPath.INI_Section, ConfigPath.INI_Audio_Speak, ConfigPath.INIPath);
        var saveMicId = INIHelper.Read(ConfigPath.INI_Section, ConfigPath.INI_Audio_Mic, ConfigPath.INIPath);
        // Argument 0 selects the speaker list and 1 the microphone list, the same codes
        // SetAudioDevice receives further down.
        SpeakDeivces = TRTCCloudExtension.Instance.GetAudioDevices(0);
        MicDevices = TRTCCloudExtension.Instance.GetAudioDevices(1);
        // With no saved id the first device is taken, or null if the list is empty. With a saved
        // id only an exact DeviceId match is taken, so a device that is no longer listed leaves
        // this null rather than falling back to the first.
        CurrentSpeak = string.IsNullOrEmpty(saveSpeakId) ? SpeakDeivces.FirstOrDefault() : SpeakDeivces.FirstOrDefault(d => d.DeviceId == saveSpeakId);
        CurrtentMic = string.IsNullOrEmpty(saveMicId) ? MicDevices.FirstOrDefault() : MicDevices.FirstOrDefault(d => d.DeviceId == saveMicId);
        // Volumes are read from the engine on each activation, so the bound values start from the
        // engine's current levels and not from the last values held here.
        SpeakVolume = TRTCCloudExtension.Instance.GetPlayVolume();
        MicVolume = TRTCCloudExtension.Instance.GetInputVolume();
        // The engine reports test levels through these actions; they are cleared in
        // OnDeactivateAsync so it stops calling into this page once it is inactive.
        TRTCCloudExtension.Instance.OnMicTestAction = OnMicTestAction;
        TRTCCloudExtension.Instance.OnSpeakTestAction = OnSpeakTestAction;

        return base.OnActivateAsync(cancellationToken);
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        TRTCCloudExtension.Instance.OnMicTestAction = null;
        TRTCCloudExtension.Instance.OnSpeakTestAction = null;
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    private void InitUserInfo(User user)
    {
        // Only the mobile number is taken from the user here, and it is refreshed from the
        // injected User on each activation.
        this.Mobile = user.Mobile;
    }

    private void OnSpeakTestAction(int obj)
    {
        // Integer division scales the level into steps, and adding one makes any report from 0
        // upward at least 1: 0 and 9 give 1, 45 gives 5, 100 gives 11. Zero is left for the reset
        // in CheckSpeak.
        SpeakTestVolume = obj / 10 + 1;
    }

    private void OnMicTestAction(int obj)
    {
        // Same scaling as the speaker test; for example, 37 gives 4.
        MicTestVolume = obj / 10 + 1;
    }

    public void CheckMic(bool isCheck)
    {
        // Reset to 0 before the call so the meter does not show a level left from an earlier test.
        MicTestVolume = 0;
        TRTCCloudExtension.Instance.TestMic(isCheck);
    }

    public void CheckSpeak(bool isCheck)
    {
        this.SpeakTestVolume = 0;
        // The test sound is SpeakTest.mp3 under Resources\Audios in the application's base
        // directory; isCheck is passed through unchanged.
        TRTCCloudExtension.Instance.TestSpeak(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Audios", "SpeakTest.mp3"), isCheck);
    }

    public async Task ShowFindPasswordViewAsync()
    {
        await _messageMediator.DispathMessageAsync<string>(MessageEventType.ShowFindPasswordViewModel, string.Empty);
    }

    public void SetSepakVolumn()
    {
        // Sends the currently bound SpeakVolume; setting the property alone does not change the
        // engine.
        TRTCCloudExtension.Instance.SetPlayVolume(SpeakVolume);
    }

    public void SetMicVolume()
    {
        // Likewise for the microphone: MicVolume reaches the engine only through this call.
        TRTCCloudExtension.Instance.SetInputVolume(MicVolume);
    }

    /// <summary>
    /// CurrentSpeak can be null when the device list is empty or the saved id matched nothing; then
    /// the list was closed with no choice and nothing is set.
    /// </summary>
    public void SetSpeakDevice()
    {
        if (CurrentSpeak == null) return;
        TRTCCloudExtension.Instance.SetAudioDevice(0, CurrentSpeak.DeviceId);
        // The saved id is what OnActivateAsync looks up next time to reselect this speaker.
        INIHelper.Write(ConfigPath.INI_Section, ConfigPath.INI_Audio_Speak, CurrentSpeak.DeviceId, ConfigPath.INIPath);
    }

    public void SetMicDevice()
    {
        if (CurrtentMic == null) return;
        // Code 1 addresses the microphone, matching GetAudioDevices(1), which fills MicDevices.
        TRTCCloudExtension.Instance.SetAudioDevice(1, CurrtentMic.DeviceId);
        // Stored under the mic key so the next activation reselects this device.
        INIHelper.Write(ConfigPath.INI_Section, ConfigPath.INI_Audio_Mic, CurrtentMic.DeviceId, ConfigPath.INIPath);
    }

    public async Task ShowModifyControlSetting()
    {
        // Resolved from the lifetime scope and shown as a modal dialog; the await ends when it
        // closes.
        var viewModel = this._lifetimeScope.Resolve<ControlSettingViewModel>();
        await _windowManager.ShowDialogAsync(viewModel);
    }
}
