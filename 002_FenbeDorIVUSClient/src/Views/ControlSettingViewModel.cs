/*
 * View model for a control-settings dialog with four text fields: X rate, Y rate, wheel and time
 * interval. When the view loads, each field is read from the control section of the INI file. If
 * that entry is empty or missing, the field falls back to the HidOptions value resolved from the
 * container. Confirm writes all four strings back to the same section exactly as they are held,
 * without parsing them.
 */
using System.ComponentModel;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using Microsoft.Extensions.Options;
using FenbeDor.IVUS.Client.Common;
using Volo.Abp.DependencyInjection;
using Window = System.Windows.Window;

namespace FenbeDor.IVUS.Client.Views;

public class ControlSettingViewModel : Screen, ITransientDependency
{
    private readonly ILifetimeScope _lifetimeScope;
    private string _x;

    public string X
    {
        get => _x;
        set
        {
            // An ordinal comparison skips the notification when the text is unchanged, so
            // reloading the same value raises no PropertyChanged.
            if (string.Equals(_x, value, StringComparison.Ordinal)) return;
            _x = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(X)));
        }
    }

    private string _y;

    public string Y
    {
        get => _y;
        set
        {
            if (string.Equals(_y, value, StringComparison.Ordinal)) return;
            _y = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Y)));
        }
    }

    private string _wheel;

    public string Wheel
    {
        get => _wheel;
        set
        {
            if (string.Equals(_wheel, value, StringComparison.Ordinal)) return;
            _wheel = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Wheel)));
        }
    }

    private string _timeInterval;

    public string TimeInterval
    {
        get => _timeInterval;
        set
        {
            if (string.Equals(_timeInterval, value, StringComparison.Ordinal)) return;
            _timeInterval = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(TimeInterval)));
        }
    }

    public ControlSettingViewModel(ILifetimeScope lifetimeScope)
    {
        _lifetimeScope = lifetimeScope;
    }

    protected override void OnViewLoaded(object view)
    {
        base.OnViewLoaded(view);
        // The options are resolved on each load and serve only as defaults for empty INI entries.
        var option = _lifetimeScope.Resolve<IOptions<HidOptions>>().Value;

        var rateX = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateX, ConfigPath.INIPath);
        // Example: if the RateX entry is empty and option RateX is 2, the field shows "2". If the
        // entry is "1.5", the field shows "1.5".
        X = string.IsNullOrEmpty(rateX) ? option.RateX.ToString() : rateX;
        var rateY = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateY, ConfigPath.INIPath);
        Y = string.IsNullOrEmpty(rateY) ? option.RateY.ToString() : rateY;
        var wheel = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_Wheel, ConfigPath.INIPath);
        Wheel = string.IsNullOrEmpty(wheel) ? option.Wheel.ToString() : wheel;
        var time = INIHelper.Read(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_TimeInterval, ConfigPath.INIPath);
        TimeInterval = string.IsNullOrEmpty(time) ? option.TimeInterval.ToString() : time;
    }

    public void Confirm()
    {
        // Each field's current text is written, including values that came from the defaults.
        // After the first confirm, the INI entries therefore take precedence over the options.
        INIHelper.Write(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateX, X, ConfigPath.INIPath);
        INIHelper.Write(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_RateY, Y, ConfigPath.INIPath);
        INIHelper.Write(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_Wheel, Wheel, ConfigPath.INIPath);
        INIHelper.Write(ConfigPath.INI_Control_Section, ConfigPath.INI_Control_TimeInterval, TimeInterval, ConfigPath.INIPath);
    }
}
