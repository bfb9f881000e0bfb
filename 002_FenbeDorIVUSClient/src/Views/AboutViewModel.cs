/*
 * Holds the About settings page state: the running version string and the result of an update
 * check. The constructor stores the injected UpdateChecker and takes the version from the
 * Resources value. CheckVersion later awaits that checker and publishes its answer through
 * HasChecked and NewVersion. Each setter raises a change notification only when the value actually
 * differs, so bindings refresh only on real changes.
 */
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using System;
using System.ComponentModel;

namespace FenbeDor.IVUS.Client.Views;

public class AboutViewModel : Screen, ISettingsModule, IHaveIndex
{
    /// <summary>
    /// Starts at 2, while the account module keeps the default 0 and the basic module starts at 1.
    /// </summary>
    private int index = 2;
    private readonly UpdateChecker _updateChecker;
    private readonly string versionNum;
    private bool hasChecked;
    private string newVersion;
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

    public string VersionNum
    {
        get
        {
            return this.versionNum;
        }
        // Being init-only, the version can be set only during construction or in an object
        // initializer, and the constructor sets it once.
        init
        {
            if (string.Equals(this.versionNum, value, StringComparison.Ordinal))
            {
                return;
            }
            this.versionNum = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(VersionNum)));
        }
    }

    public bool HasChecked
    {
        get
        {
            return this.hasChecked;
        }
        set
        {
            if (this.hasChecked == value)
            {
                return;
            }
            this.hasChecked = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasChecked)));
        }
    }

    public string NewVersion
    {
        get
        {
            return this.newVersion;
        }
        set
        {
            if (string.Equals(this.newVersion, value, StringComparison.Ordinal))
            {
                return;
            }
            this.newVersion = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(NewVersion)));
        }
    }

    public AboutViewModel(UpdateChecker updateChecker)
    {
        this._updateChecker = updateChecker;
        DisplayName = "关于";
        VersionNum = Resources.VersionNum;
    }

    public async void CheckVersion()
    {
        // HasChecked turns true only after the awaited check completes, and NewVersion takes the
        // second item of the returned tuple.
        var result = await _updateChecker.CheckUpdata();
        HasChecked = true;
        NewVersion = result.Item2;
    }
}
