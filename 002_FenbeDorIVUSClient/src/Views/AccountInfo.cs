/*
 * A bindable holder for phone number, avatar and password. Each setter raises PropertyChanged only
 * when the new string differs by ordinal comparison, so a change in letter case counts as a
 * change, while setting null over null does not.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;

namespace FenbeDor.IVUS.Client.Views
{
    public class AccountInfo : PropertyChangedBase
    {
        public string UserPhone 
        {
            get => _userPhone;
            set 
            {
                if (string.Equals(_userPhone, value, StringComparison.Ordinal))
                    return;
                _userPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPhone)));
            }
        }
        public string Avatar 
        { 
            get=>_avatar; 
            set 
            {
                if (string.Equals(_avatar, value, StringComparison.Ordinal))
                    return;
                _avatar = value; 
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Avatar)));
            }
        }
        public string UserPassword 
        {
            get=>_userPassword;
            set 
            {
                if (string.Equals(_userPassword, value, StringComparison.Ordinal))
                    return;
                _userPassword = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserPassword)));
            }
        }

        private string _userPhone;
        private string _avatar;
        private string _userPassword;
    }
}
