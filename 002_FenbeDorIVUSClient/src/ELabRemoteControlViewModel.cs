/*
 * Remote-controls a device over video: the view model joins a SignalR room for the device serial,
 * receives WebRTC I420A frames through the callback interface, and sends keyboard and mouse input
 * back as HID commands. OnViewLoaded finds the video element, registers the frame callback,
 * creates the room and then subscribes to the element's mouse events. The first frame creates the
 * video view model, hides the progress display and, after 500 ms, sets IsEnabled. SetControl
 * installs the keyboard hook and turns on mouse forwarding. Closing disposes the mouse
 * subscriptions, deactivates the video, closes the peer, leaves the room and removes the hook.
 */
#region

using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Extensions.Reactive;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.NativeLib.KeyboardHook;
using FenbeDor.Shared;
using FenbeDorSignalr;
using Microsoft.Extensions.Options;
using Microsoft.MixedReality.WebRTC;
using Volo.Abp.DependencyInjection;
using AbsMouseCommandPack = FenbeDor.Shared.AbsMouseCommandPack;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using  Point = System.Windows.Point;

#endregion

namespace FenbeDor.IVUS.Client;

public class ELabRemoteControlViewModel : Screen, IETouchVideoFrameCallback, ITransientDependency
{
    private readonly Autofac.ILifetimeScope _lifetimeScope;
    private readonly IEventAggregator _eventAggregator;
    private readonly FenbeDorSignalrSDK _fenbedorSignalrService;

    private readonly KeyboardHook _keyboardHook;
    private string _deviceSno;

    /// <summary>
    /// Position from the last sampled move; down, up and wheel are sent at this point rather than
    /// their own, and stay unsent until a first move sets it.
    /// </summary>
    private Point? lastPoint;
    private RtcVideoViewModel _rtcVideoView;
    /// <summary>
    /// Set and cleared only by SetControl and UnSetControl; SendAbsMouseCommand sends nothing while
    /// it is false.
    /// </summary>
    private bool _mouseControl;
    /// <summary>
    /// Owns the mouse event subscriptions made in CreateMouseEvent, so disposing it on close stops
    /// all forwarding at once.
    /// </summary>
    private CompositeDisposable close_clean_handler;
    private HidOptions _hidOptions;


    private FrameworkElement videoCaptureBox;
    /// <summary>
    /// Button state carried in every mouse packet, so a move sent while a button is held also
    /// reports that button.
    /// </summary>
    private MouseClickType _mouseClickType;

    /// <summary>
    /// The SignalR SDK and event aggregator come from the given scope, while the keyboard hook is
    /// shared from the caller; options are loaded before any input can be sent.
    /// </summary>
    public ELabRemoteControlViewModel(Autofac.ILifetimeScope lifetimeScope, KeyboardHook keyboardHook, string deviceSno)
    {
        _lifetimeScope = lifetimeScope;
        DisplayName = "FenbeDor";

        _fenbedorSignalrService = lifetimeScope.Resolve<FenbeDorSignalrSDK>();
        _eventAggregator = lifetimeScope.Resolve<IEventAggregator>();
        DeviceSno = deviceSno;
        _keyboardHook = keyboardHook;
        GetHidOptions();
    }

    public string DeviceSno
    {
        get => _deviceSno;
        set
        {
            // Ordinal comparison, so serials differing only in case still count as a change.
            if (string.Equals(_deviceSno, value, StringComparison.Ordinal)) return;
            _deviceSno = value;
            NotifyOfPropertyChange(() => DeviceSno);
        }
    }

    public bool? IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (Nullable.Equals(_isEnabled, value)) return;
            _isEnabled = value;
            NotifyOfPropertyChange(() => IsEnabled);
        }
    }

    public RtcVideoViewModel RtcVideoView
    {
        get => _rtcVideoView;
        set
        {
            if (Equals(_rtcVideoView, value)) return;
            _rtcVideoView = value;
            NotifyOfPropertyChange(() => RtcVideoView);
        }
    }
    
    /// <summary>
    /// Starts false and becomes true only 500 ms after the first video frame; mouse packets are
    /// sent only while it is true.
    /// </summary>
    private  bool? _isEnabled=false;
    private bool _showProcess = true;

    public bool ShowProcess
    {
        get => _showProcess;
        set
        {
            if (_showProcess == value) return;
            _showProcess = value;
            NotifyOfPropertyChange(() => ShowProcess);
        }
    }

    /// <summary>
    /// Writes into the resolved options object: RateX, RateY, Wheel and TimeInterval are replaced
    /// by INI values when the key is present and non-empty, otherwise the configured value stays. A
    /// non-numeric INI value makes Parse throw.
    /// </summary>
    private void GetHidOptions()
    {
        _hidOptions = _lifetimeScope.Resolve<IOptions<HidOptions>>().Value;


        var WidthStr = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateX, ConfigPath.INIPath);
        _hidOptions.RateX = string.IsNullOrEmpty(WidthStr) ? _hidOptions.RateX : float.Parse(WidthStr);

        var HeightStr = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateY, ConfigPath.INIPath);
        _hidOptions.RateY = string.IsNullOrEmpty(HeightStr) ? _hidOptions.RateY : float.Parse(HeightStr);


        var WheelStr = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_Wheel, ConfigPath.INIPath);
        _hidOptions.Wheel = string.IsNullOrEmpty(WheelStr) ? _hidOptions.Wheel : Double.Parse(WheelStr);

        var TimeIntervalStr = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_TimeInterval, ConfigPath.INIPath);
        _hidOptions.TimeInterval = string.IsNullOrEmpty(TimeIntervalStr) ? _hidOptions.TimeInterval : Int32.Parse(TimeIntervalStr);
    }

    /// <summary>
    /// Escape closes the screen and is never forwarded. Other keys are looked up by enum name,
    /// first as a system key, then as an ordinary key; keys in neither table are dropped.
    /// </summary>
    private async void AnyKeyDown(Key key)
    {
        if (key == Key.Escape)
        {
            await TryCloseAsync();
            return;
        }

        var keyCommand = new KeyCommandPack();

        if (UsbHIdVkCode.SysVkKeys.ContainsKey(key.ToString()))
            keyCommand.SysKey = UsbHIdVkCode.SysVkKeys[key.ToString()];
        else if (UsbHIdVkCode.VkKeys.ContainsKey(key.ToString()))
            keyCommand.AddKey(UsbHIdVkCode.VkKeys[key.ToString()]);
        else
            return;

        await _fenbedorSignalrService.SendHidCommandAsync(keyCommand.ToCommand());
        await Task.CompletedTask;
    }

    /// <summary>
    /// Sends a reset from a fresh pack whatever key was released, so releasing any one key clears
    /// all keys on the remote side.
    /// </summary>
    private async void AnyKeyUp(Key key)
    {
        var keyCommand = new KeyCommandPack();
        await _fenbedorSignalrService.SendHidCommandAsync(keyCommand.Reset());
        await Task.CompletedTask;
    }


    #region OverRide 重写方法

    public void SetDeviceSno(string deviceId)
    {
        DeviceSno = deviceId;
    }


    /// <summary>
    /// The video element must be found before CreateMouseEvent, which attaches every subscription
    /// to it; subscriptions are made only after the room has been created.
    /// </summary>
    protected override async void OnViewLoaded(object view)
    {
        base.OnViewLoaded(view);

        if (view is ELabRemoteControlView v) videoCaptureBox = v.FindName("RtcVideoView") as FrameworkElement;

        _fenbedorSignalrService.AddVideoFrameCallBack(this);
        await _fenbedorSignalrService.CreateRoomAsync(DeviceSno);
        CreateMouseEvent();
    }

    /// <summary>
    /// On close, subscriptions are disposed first so no mouse packet goes out while the video, peer
    /// and room are torn down.
    /// </summary>
    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        if (close)
        {
            close_clean_handler?.Dispose();
            close_clean_handler = null;

            if (RtcVideoView != null)
                await (RtcVideoView?.DeactivateAsync(true));

            await (_fenbedorSignalrService?.ClosePeerAsync());

            await (_fenbedorSignalrService?.ExitRoomAsync(DeviceSno));

            RtcVideoView = null;
            _keyboardHook.UnHook();
        }

        // Runs on every deactivation, closing or not, delaying the base deactivation by five
        // seconds.
        await Task.Delay(5000);

        await base.OnDeactivateAsync(close, cancellationToken);
    }

    #endregion


    #region MyRegion

    /// <summary>
    /// Each event becomes an observable delivered on the dispatcher at Background priority. Sample
    /// passes only the latest event per window, e.g. with TimeInterval 20 at most one move per 20
    /// ms is forwarded and the rest are dropped. An exception during setup is swallowed, leaving
    /// any subscriptions already added in the composite.
    /// </summary>
    private void CreateMouseEvent()
    {
        try
        {
            close_clean_handler = new CompositeDisposable();

            var mouseDown = DispatcherObservableExtension.ObserveOnDispatcher(
                    Observable.FromEventPattern<MouseButtonEventArgs>(videoCaptureBox, "MouseDown")
                        .Select(e => e.EventArgs)
                        .Sample(TimeSpan.FromMilliseconds(5)),
                    DispatcherPriority.Background)
                .Subscribe(MouseDownEvent);
            close_clean_handler?.Add(mouseDown);

            var mouseUp = DispatcherObservableExtension.ObserveOnDispatcher(
                    Observable.FromEventPattern<MouseButtonEventArgs>(videoCaptureBox, "MouseUp")
                        .Select(e => e.EventArgs)
                        .Sample(TimeSpan.FromMilliseconds(5)),
                    DispatcherPriority.Background)
                .Subscribe(MouseUpEvent);
            close_clean_handler?.Add(mouseUp);

            // Move uses the configured interval instead of 5 ms and passes the sender, so the
            // position is read when the sample is handled.
            var mouseMove = DispatcherObservableExtension.ObserveOnDispatcher(
                    Observable.FromEventPattern<MouseEventArgs>(videoCaptureBox, "MouseMove")
                        .Select(e => e.Sender as UIElement)
                        .Sample(TimeSpan.FromMilliseconds(_hidOptions.TimeInterval)),
                    DispatcherPriority.Background)
                .Subscribe(MouseMoveEvent);
            close_clean_handler?.Add(mouseMove);

            var mouseLeave = DispatcherObservableExtension.ObserveOnDispatcher(
                    Observable.FromEventPattern<MouseEventArgs>(videoCaptureBox, "MouseLeave")
                        .Select(e => e.EventArgs),
                    DispatcherPriority.Background)
                .Subscribe(MouseLeaveEvent);
            close_clean_handler?.Add(mouseLeave);

            var mouseWheel = DispatcherObservableExtension.ObserveOnDispatcher(
                    Observable.FromEventPattern<MouseWheelEventArgs>(videoCaptureBox, "MouseWheel")
                        .Select(e => e.EventArgs)
                        .Sample(TimeSpan.FromMilliseconds(5)),
                    DispatcherPriority.Background)
                .Subscribe(MouseWheelEvent);
            close_clean_handler?.Add(mouseWheel);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The scaled delta is truncated and only its low byte kept, e.g. Delta -120 with Wheel 1 gives
    /// -120, and -120 &amp; 255 is 136.
    /// </summary>
    private async void MouseWheelEvent(MouseWheelEventArgs obj)
    {
        var MouseWheel = (int)(obj.Delta * _hidOptions.Wheel);

        await SendAbsMouseCommand(lastPoint, (byte)(MouseWheel & 255));
    }

    public void MouseLeaveEvent(MouseEventArgs obj)
    {
    }

    /// <summary>
    /// Position is relative to the element that raised the event; lastPoint is updated only after
    /// the send finishes.
    /// </summary>
    private async void MouseMoveEvent(UIElement obj)
    {
        var point = Mouse.GetPosition(obj);

        await SendAbsMouseCommand(point);

        lastPoint = point;
    }

    /// <summary>
    /// Only left and right presses change the click type; other buttons keep the previous type but
    /// still trigger a send at lastPoint.
    /// </summary>
    public async void MouseDownEvent(MouseButtonEventArgs args)
    {
        if (args.ChangedButton == MouseButton.Left && args.LeftButton == MouseButtonState.Pressed)
            _mouseClickType = MouseClickType.Left;
        else if (args.ChangedButton == MouseButton.Right && args.RightButton == MouseButtonState.Pressed)
            _mouseClickType = MouseClickType.Right;

        await SendAbsMouseCommand(lastPoint);
    }

    public async void MouseUpEvent(MouseButtonEventArgs args)
    {
        _mouseClickType = MouseClickType.None;
        await SendAbsMouseCommand(lastPoint);
    }

    /// <summary>
    /// Maps an element position to the target's absolute coordinates: Width × RateX × X ÷
    /// ActualWidth, rounded half away from zero. With Width 1920, RateX 1 and X 400 in an 800-wide
    /// box, absX is 960, sent as low byte 0xC0 and high byte 0x03. Only the low 16 bits of each
    /// coordinate are carried.
    /// </summary>
    private async Task SendAbsMouseCommand(Point? point, byte? mouseWheel = 0)
    {
        if (_mouseControl && point != null && IsEnabled == true)
        {
            var absX = Convert.ToInt32(Math.Round(Convert.ToDecimal(_hidOptions.Width * _hidOptions.RateX * point.Value.X / videoCaptureBox.ActualWidth), 0, MidpointRounding.AwayFromZero));
            var absY = Convert.ToInt32(Math.Round(Convert.ToDecimal(_hidOptions.Height * _hidOptions.RateY * point.Value.Y / videoCaptureBox.ActualHeight), 0, MidpointRounding.AwayFromZero));

            var mouseCommand = new AbsMouseCommandPack
            {
                MouseClick = (byte)_mouseClickType,
                AbsLowX = (byte)(absX & 255),
                AbsHeightX = (byte)((absX >> 8) & 255),
                AbsLowY = (byte)(absY & 255),
                AbsHeightY = (byte)((absY >> 8) & 255),
                Wheel = mouseWheel,
            };
            await _fenbedorSignalrService.SendHidCommandAsync(mouseCommand.ToCommand());
        }
    }

    #endregion


    /// <summary>
    /// Creates the video view model on the first frame only; UI state is changed through the UI
    /// thread and input is enabled half a second after the progress display is hidden.
    /// </summary>
    public void OnFirstVideoFrameReady(string userId, I420AVideoFrame i420AVideoFrame)
    {
        if (RtcVideoView == null)
            RtcVideoView = _lifetimeScope.Resolve<RtcVideoViewModel>();

        RtcVideoView?.OnRenderFirstVideoFrame(i420AVideoFrame);

        Execute.OnUIThreadAsync(async () =>
        {
            ShowProcess = false;
            await Task.Delay(500);
            IsEnabled = true;
        });
    }

    /// <summary>
    /// Frames arriving while RtcVideoView is null are dropped.
    /// </summary>
    public void OnI420AVideoFrameReady(string userId, I420AVideoFrame i420AVideoFrame)
    {
        RtcVideoView?.OnRenderI420AVideoFrame(i420AVideoFrame);
    }

    /// <summary>
    /// Does nothing unless in a room; then both mouse forwarding and key forwarding through the
    /// hook are turned on.
    /// </summary>
    public void SetControl()
    {
        if (_fenbedorSignalrService.InRoom)
        {
            _mouseControl = true;
            _keyboardHook.SetHook();

            _keyboardHook.OnKeyDownEvent = AnyKeyDown;
            _keyboardHook.OnKeyUpEvent = AnyKeyUp;
        }
    }

    /// <summary>
    /// Outside a room nothing changes, so forwarding stays as it was.
    /// </summary>
    public void UnSetControl()
    {
        if (_fenbedorSignalrService.InRoom)
        {
            _keyboardHook.UnHook();
            _keyboardHook.OnKeyDownEvent = null;
            _keyboardHook.OnKeyUpEvent = null;
            _mouseControl = false;
        }
    }
}

public class HidOptions
{
    public float RateX { get; set; }

    public float RateY { get; set; }


    public int TimeInterval { get; set; }

    public int? Left { get; set; }
    public int? Top { get; set; }

    public int? Width { get; set; }
    public int? Height { get; set; }

    /// <summary>
    /// Defaults to 1, leaving wheel deltas unscaled unless configured.
    /// </summary>
    public double Wheel { get; set; } = 1;
}
