/*
 * Drives the forgotten-password form. The user enters a phone number, requests an SMS code, then
 * submits the code with a new password and its confirmation. Each input is checked through
 * LoginVerification before any server call. The reset request goes to IUserRepository with the
 * password passed through MD5Helper.MakeSign. The hosting screen attaches CloseAction and
 * BusyAction after activation so it can show a busy state during saving and hide the form
 * afterwards.
 */
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Core;
using FenbeDor.IVUS.Core.Helpers;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views;

public class FindPasswordViewModel : Screen, ITransientDependency
{
    private readonly IUserRepository _userRepository;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Status code the server returns for a successful reset. Any other code, or a null response,
    /// is treated as failure.
    /// </summary>
    private const string _responseSuccess = "000000";

    private Action<bool> _closeAction;
    private Action<bool, string> _busyAction;
    private string _userPhone;
    private string _smsCode;
    private int _sendSmsSeconds;
    private string _password;
    private string _comPassword;

    public FindPasswordViewModel(IUserRepository userRepository, IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        _userRepository = userRepository;
    }

    public Action<bool> CloseAction
    {
        get => _closeAction;
        set
        {
            if (Equals(_closeAction, value)) return;
            _closeAction = value;
            NotifyOfPropertyChange();
        }
    }

    public Action<bool, string> BusyAction { get => _busyAction; set { if (Equals(_busyAction, value)) return; _busyAction = value; NotifyOfPropertyChange(); } }
    public string UserPhone { get => _userPhone; set { if (string.Equals(_userPhone, value)) return; _userPhone = value; NotifyOfPropertyChange(); } }
    public string SmsCode { get => _smsCode; set { if (string.Equals(_smsCode, value)) return; _smsCode = value; NotifyOfPropertyChange(); } }
    /// <summary>
    /// Seconds left before another SMS code may be requested. Zero means a new request is allowed.
    /// </summary>
    public int SendSmsSenconds
    {
        get => _sendSmsSeconds;
        set
        {
            if (_sendSmsSeconds == value) return;
            _sendSmsSeconds = value;
            NotifyOfPropertyChange();
        }
    }
    public string SendSmsButtonContent { get => _sendSmsButtonContent; set { if (string.Equals(_sendSmsButtonContent, value)) return; _sendSmsButtonContent = value; NotifyOfPropertyChange(); } }
    public string Password { get => _password; set { if (string.Equals(_password, value)) return; _password = value; NotifyOfPropertyChange(); } }
    public string ComPassword { get => _comPassword; set { if (string.Equals(_comPassword, value)) return; _comPassword = value; NotifyOfPropertyChange(); } }

    private string _sendSmsButtonContent = "获取验证码";

    /// <summary>
    /// Runs only when no countdown is active. After a successful send, the loop sets the counter to
    /// 60 and counts down once per second, so the button reads 60s, 59s and so on down to 1s. When
    /// the counter reaches 0, the button returns to its default text.
    /// </summary>
    public async void SendSmsCode()
    {
        if (SendSmsSenconds > 0) return;
        var checkPhoneResult = LoginVerification.Phone(UserPhone);
        if (!checkPhoneResult.IsSuccess)
        {
            Execute.OnUIThread(() => MessageWindow.Show(checkPhoneResult.ErrorMessage, MessageIcon.Warn));
            return;
        }

        var res = await _userRepository.SendSmsCode(UserPhone);
        if (!res.IsSuccess)
        {
            // After the await the method may not be on the UI thread, so the error window is shown
            // through Execute.OnUIThread.
            Execute.OnUIThread(() => MessageWindow.Show(res.StatusMessage, MessageIcon.Error));
            return;
        }
        // 60 秒后可重新获取
        for (SendSmsSenconds = 60; SendSmsSenconds > 0; SendSmsSenconds--)
        {
            UpdateSendSmsButtonContent(SendSmsSenconds);
            await Task.Delay(1000);
        }
        ResetSmsButtonContent();
    }


    /// <summary>
    /// The button text is updated on the UI thread because the countdown loop resumes after
    /// Task.Delay.
    /// </summary>
    private void UpdateSendSmsButtonContent(int sec)
    {
        Execute.OnUIThread(() =>
        {
            SendSmsButtonContent = $"{sec}s";
        });
    }

    private void ResetSmsButtonContent()
    {
        Execute.OnUIThread(() =>
        {
            SendSmsButtonContent = "获取验证码";
        });
    }

    /// <summary>
    /// Checks the phone, SMS code, password and confirmation in that order and stops at the first
    /// failure with a warning. ComPwd repeats the password check, so an empty or short password is
    /// always reported by the Pwd step first.
    /// </summary>
    public async void FindUserPassword()
    {
        var checkPhoneResult = LoginVerification.Phone(UserPhone);
        if (!checkPhoneResult.IsSuccess)
        {
            MessageWindow.Show(checkPhoneResult.ErrorMessage, MessageIcon.Warn);
            return;
        }

        checkPhoneResult = LoginVerification.SmsCode(SmsCode);
        if (!checkPhoneResult.IsSuccess)
        {
            MessageWindow.Show(checkPhoneResult.ErrorMessage, MessageIcon.Warn);
            return;
        }

        checkPhoneResult = LoginVerification.Pwd(Password);
        if (!checkPhoneResult.IsSuccess)
        {
            MessageWindow.Show(checkPhoneResult.ErrorMessage, MessageIcon.Warn);
            return;
        }

        checkPhoneResult = LoginVerification.ComPwd(Password, ComPassword);
        if (!checkPhoneResult.IsSuccess)
        {
            MessageWindow.Show(checkPhoneResult.ErrorMessage, MessageIcon.Warn);
            return;
        }

        // Puts the host into a busy state while the reset request runs on a thread-pool thread.
        // The busy state is cleared before the result is examined, whether the request succeeded
        // or failed.
        BusyAction?.Invoke(true, "保存中...");
        var res = await Task.Run(() =>
        {
            return _userRepository.ForgetPassword(UserPhone, SmsCode, MD5Helper.MakeSign(Password));
        });
        BusyAction?.Invoke(false, "");
        // On success, shows the confirmation, waits 500 ms, and then reports success back to the
        // host through BackLoginPage.
        if (res?.StatusCode == _responseSuccess)
        {
            MessageWindow.Show("修改密码成功", MessageIcon.Success);
            await Task.Delay(500);
            BackLoginPage(true);
        }
        else
        {
            MessageWindow.Show(res?.StatusMessage, MessageIcon.Error);
        }
    }

    /// <summary>
    /// Invokes CloseAction with the outcome and then clears it before closing this screen, so a
    /// second call cannot notify the host again.
    /// </summary>
    public async void BackLoginPage(bool success)
    {
        CloseAction?.Invoke(success);
        CloseAction = null;
        await TryCloseAsync();
    }
}
