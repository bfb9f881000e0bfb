/*
 * Dialog view model for editing a remark on a named device. Submit enforces a 30-character limit
 * on Remark: a longer remark turns on ShowError and keeps the dialog open, and any other remark
 * clears the error and closes the dialog with true. Cancel closes it with false. The caller reads
 * Remark only after a true result.
 */
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Contracts;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views
{
    public class DeviceRemarkViewModel : Screen, ITransientDependency
    {
        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _deviceName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DeviceName)));
            }
        }

        private string _remark;
        public string Remark
        {
            get => _remark;
            set
            {
                if (string.Equals(_remark, value, StringComparison.Ordinal))
                {
                    return;
                }
                _remark = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Remark)));
            }
        }

        private bool _showError;

        public bool ShowError
        {
            get => _showError;
            set
            {
                if (_showError == value)
                {
                    return;
                }

                _showError = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowError)));
            }
        }

        public DeviceRemarkViewModel(string deviceName, string remark)
        {
            DeviceName = deviceName;
            // A null remark becomes an empty string, so Remark.Length in Submit has a value to
            // read at the start.
            Remark = remark ?? string.Empty;
        }

        public Task Submit()
        {
            // The limit is inclusive. A 30-character remark passes; a 31-character one sets
            // ShowError and returns without closing the dialog.
            if (Remark.Length > 30)
            {
                ShowError = true;
                return Task.CompletedTask;
            }
            // The error flag is cleared before closing, so a previously shown error does not stay
            // visible.
            ShowError = false;

            return TryCloseAsync(true);
        }

        public Task Cancel() => TryCloseAsync(false);
    }
}
