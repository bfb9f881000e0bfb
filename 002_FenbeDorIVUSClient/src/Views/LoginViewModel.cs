/*
 * Backs the login window. It restores saved credentials, validates input through
 * LoginVerification, and signs in by password or SMS code. On success it saves settings, loads the
 * user profile and TIM signature config, opens ShellViewModel and closes itself. Closing this
 * screen without a successful login destroys the TRTC instance and exits the process. The
 * forgotten-password form is shown inside this window through ForgetView, with its busy and close
 * callbacks wired back into this model's state.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Core;
using FenbeDor.IVUS.Core.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views;

public class LoginViewModel : Screen, ITransientDependency
{
    private readonly IUserRepository _userRepository;
    private readonly CacheAccessor _cacheAccessor;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    /// <summary>
    /// Status code that marks a successful TIM signature response.
    /// </summary>
    private const string _responseSuccess = "000000";
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// User object resolved from the lifetime scope when the view loads. Login fills it from the
    /// profile response.
    /// </summary>
    private User _user;
    /// <summary>
    /// Set only just before the shell opens. While it is false, deactivating this screen terminates
    /// the application.
    /// </summary>
    private bool _loginSuccessExit;

    public LoginViewModel(IUserRepository userRepository, CacheAccessor cacheAccessor, ILifetimeScope lifetimeScope, IWindowManager windowManager, IEventAggregator eventAggregator)
    {
        _cacheAccessor = cacheAccessor;
        _lifetimeScope = lifetimeScope;
        _userRepository = userRepository;
        _windowManager = windowManager;
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// When the network is unavailable, saved settings are not restored and an error text is shown
    /// instead. The User is resolved in both cases.
    /// </summary>
    protected override void OnViewLoaded(object view)
    {
        if (!NetworkChangeHelper.NetState())
        {
            LoadingWaitText = "网络不可用,请检查网络";
            LoginErrorMessage = "网络不可用,请检查网络";
        }
        else
        {
            LoadingWaitText = LoginErrorMessage = "";

            IsSavePassword = FenbeDorSettings.Config.IsSavePwd;
            LoginUserPhone = FenbeDorSettings.Config.Account;
            LoginPassword = FenbeDorSettings.Config.Password;
            // The SMS button starts enabled only if the restored phone number is valid.
            IsSendSmsEnable = LoginVerification.Phone(LoginUserPhone).IsSuccess;
        }

        _user = _lifetimeScope.Resolve<User>();
        base.OnViewLoaded(view);
    }

    protected override Task OnDeactivateAsync(bool close, System.Threading.CancellationToken cancellationToken)
    {
        // Every deactivation other than the successful-login path destroys the TRTC instance and
        // exits with code 0.
        if (!_loginSuccessExit)
        {
            ((TIM.TRTCCloudImplement)TIM.TRTCCloudExtension.Instance).Destroy();
            Environment.Exit(0);
        }
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// Reads the history file and drops entries without a phone number. It then updates the entry
    /// matching the current user's mobile, or appends a new one. The password is stored only when
    /// saving is enabled; otherwise an empty string is stored.
    /// </summary>
    private void AddHistoryAccount()
    {
        var list = new System.Collections.Generic.List<AccountInfo>();
        var fileStr = LocalFileHelper.ReadFile(ConfigPath.HistoryFilePath);
        if (string.IsNullOrEmpty(fileStr))
        {
            list = new System.Collections.Generic.List<AccountInfo>();
        }
        else
        {
            list = JsonConvert.DeserializeObject<System.Collections.Generic.List<AccountInfo>>(fileStr)?.Where(t => !string.IsNullOrEmpty(t.UserPhone))?.ToList();
        }

        var account = list.FirstOrDefault(t => t.UserPhone == _user.Mobile);
        if (account == null)
        {
            list.Add(new AccountInfo()
            {
                Avatar = _user.Avatar,
                UserPhone = _user.Mobile,
                UserPassword = IsSavePassword ? LoginPassword : string.Empty,
            });
        }
        else
        {
            account.Avatar = _user.Avatar;
            account.UserPassword = IsSavePassword ? LoginPassword : string.Empty;
        }
        LocalFileHelper.Save(ConfigPath.HistoryFilePath, list.ToJsonString());
    }

    /// <summary>
    /// Loads history accounts the same way and preselects the first account's phone and password.
    /// An empty read leaves the current values untouched.
    /// </summary>
    private void GetHistoryAccounts()
    {
        var fileStr = LocalFileHelper.ReadFile(ConfigPath.HistoryFilePath);
        if (string.IsNullOrEmpty(fileStr)) return;

        var historyAccounts = JsonConvert.DeserializeObject<System.Collections.Generic.List<AccountInfo>>(fileStr)?.Where(t => !string.IsNullOrEmpty(t.UserPhone))?.ToList();
        if (historyAccounts == null) return;

        LoginedAccounts = new BindableCollection<AccountInfo>(historyAccounts);

        if (LoginedAccounts.Count > 0)
        {
            LoginUserPhone = LoginedAccounts[0].UserPhone;
            LoginPassword = LoginedAccounts[0].UserPassword;
        }
    }

    private bool _isSavePassword = false;
    public bool IsSavePassword { get => _isSavePassword; set { if (_isSavePassword == value) return; _isSavePassword = value; NotifyOfPropertyChange(); } }

    private string _loginUserPhone;
    public string LoginUserPhone { get => _loginUserPhone; set { if (string.Equals(_loginUserPhone, value)) return; _loginUserPhone = value; NotifyOfPropertyChange(); } }

    private string _loginPassword;
    public string LoginPassword { get => _loginPassword; set { if (string.Equals(_loginPassword, value)) return; _loginPassword = value; NotifyOfPropertyChange(); } }

    private bool _isShowSmsLogin = false;
    public bool IsShowSmsLogin
    {
        get => _isShowSmsLogin;
        set
        {
            if (_isShowSmsLogin == value) return;
            _isShowSmsLogin = value;
            NotifyOfPropertyChange();
            // Switching between password and SMS mode clears any previous error.
            LoginErrorMessage = "";
        }
    }

    private string _loginErrorMessage = "";
    public string LoginErrorMessage { get => _loginErrorMessage; set { if (string.Equals(_loginErrorMessage, value)) return; _loginErrorMessage = value; NotifyOfPropertyChange(); } }

    private string _loginSmsCode;
    public string LoginSmsCode { get => _loginSmsCode; set { if (string.Equals(_loginSmsCode, value)) return; _loginSmsCode = value; NotifyOfPropertyChange(); } }
    public string SendSmsButtonContent { get => _sendSmsButtonContent; set { if (string.Equals(_sendSmsButtonContent, value)) return; _sendSmsButtonContent = value; NotifyOfPropertyChange(); } }
    public int SendSmsSeconds { get => _sendSmsSeconds; set { if (_sendSmsSeconds == value) return; _sendSmsSeconds = value; NotifyOfPropertyChange(); } }
    public bool IsSendSmsEnable { get => _isSendSmsEnable; set { if (_isSendSmsEnable == value) return; _isSendSmsEnable = value; NotifyOfPropertyChange(); } }
    public string LoadingWaitText { get => _loadingWaitText; set { if (string.Equals(_loadingWaitText, value)) return; _loadingWaitText = value; NotifyOfPropertyChange(); } }
    public bool CanLogin { get => _canLogin; set { if (_canLogin == value) return; _canLogin = value; NotifyOfPropertyChange(); } }
    public bool IsShowForget { get => _isShowForget; set { if (_isShowForget == value) return; _isShowForget = value; NotifyOfPropertyChange(); } }
    public Screen ForgetView { get => _forgetView; set { if (Equals(_forgetView, value)) return; _forgetView = value; NotifyOfPropertyChange(); } }
    public bool IsShowNoUser { get => _isShowNoUser; set { if (_isShowNoUser == value) return; _isShowNoUser = value; NotifyOfPropertyChange(); } }
    public BindableCollection<AccountInfo> LoginedAccounts { get => _loginedAccounts; set { if (Equals(_loginedAccounts, value)) return; _loginedAccounts = value; NotifyOfPropertyChange(); } }

    private string _sendSmsButtonContent = "获取验证码";
    private bool _canLogin = true;

    /// <summary>
    /// Checks the phone first, then either the password in password mode or a non-empty SMS code in
    /// SMS mode. In password mode the error text is overwritten even on success, which clears it to
    /// an empty string.
    /// </summary>
    public bool Verification()
    {
        var checkPhoneResult = LoginVerification.Phone(LoginUserPhone);
        if (!checkPhoneResult.IsSuccess)
        {
            LoginErrorMessage = checkPhoneResult.ErrorMessage;
            return false;
        }

        if (!IsShowSmsLogin)
        {
            checkPhoneResult = LoginVerification.Pwd(LoginPassword);
            LoginErrorMessage = checkPhoneResult.ErrorMessage;
            if (!checkPhoneResult.IsSuccess)
            {
                return false;
            }
        }
        else if (IsShowSmsLogin && string.IsNullOrEmpty(LoginSmsCode))
        {
            LoginErrorMessage = "请输入验证码";
            return false;
        }
        return true;
    }

    /// <summary>
    /// CanLogin stays false for the whole attempt. It is restored in the finally block, which also
    /// runs on every early return and on exceptions.
    /// </summary>
    public async void Login()
    {
        CanLogin = false;
        LoadingWaitText = "登录中...";
        IsShowNoUser = false;
        try
        {
            if (Verification())
            {
                LoginErrorMessage = "";

                ApiResult<bool> result = IsShowSmsLogin
                    ? await _userRepository.LoginBySms(LoginUserPhone, LoginSmsCode)
                    : await _userRepository.Login(LoginUserPhone, MD5Helper.MakeSign(LoginPassword));

                // The phone number is saved in both branches, the password only when
                // IsSavePassword is set. For example, unchecking the option keeps the account but
                // clears the stored password.
                if (result.Data)
                {
                    //账号密码是否保存
                    FenbeDorSettings.Config.IsSavePwd = IsSavePassword;
                    if (IsSavePassword)
                    {
                        FenbeDorSettings.Config.Account = LoginUserPhone;
                        FenbeDorSettings.Config.Password = LoginPassword;
                    }
                    else
                    {
                        FenbeDorSettings.Config.Account = LoginUserPhone;
                        FenbeDorSettings.Config.Password = string.Empty;
                    }
                    ConfigPath.SetPath();
                    FenbeDorSettings.Config.Save();

                    // The profile and TIM signature are fetched in sequence. A failure at either
                    // step shows the server message and stays on the login window without opening
                    // the shell.
                    var userResponse = await _userRepository.GetSelfInfo();
                    if (userResponse.IsSuccess)
                    {
                        _user.Update(userResponse.Data);
                    }
                    else
                    {
                        LoginErrorMessage = userResponse?.StatusMessage;
                        return;
                    }

                    // The TIM identifier comes from the profile just applied to _user, so this
                    // call has to follow the profile update.
                    var timConfig = await _userRepository.GetUserSignAsync(_user.TimIdentifier, int.Parse(Resources.TIMSDKId));
                    if (timConfig?.StatusCode == _responseSuccess)
                    {
                        _lifetimeScope.Resolve<TimConfig>().Update(timConfig.Data);
                    }
                    else
                    {
                        LoginErrorMessage = timConfig?.StatusMessage;
                        return;
                    }

                    // Set before closing so that OnDeactivateAsync does not exit the application
                    // once the shell window is showing.
                    _loginSuccessExit = true;
                    var shellModel = _lifetimeScope.Resolve<ShellViewModel>();
                    await _windowManager.ShowWindowAsync(shellModel);
                    await TryCloseAsync();
                }
                else
                {
                    LoginErrorMessage = result?.StatusMessage;
                }
            }
        }
        finally
        {
            LoadingWaitText = "";
            CanLogin = true;
        }

    }

    /// <summary>
    /// IsSendSmsEnable is cleared before the request, so repeated clicks are ignored while it runs.
    /// A failed send re-enables the button through ResetSmsButtonContent. A successful send starts
    /// a countdown from 60s down to 1s, one step per second.
    /// </summary>
    public async Task SendSmsEvent()
    {
        // LoginPhoneChanged can re-enable the button during a countdown, but the SendSmsSeconds
        // check still blocks a new request until the counter reaches 0.
        if (!IsSendSmsEnable || SendSmsSeconds > 0) return;
        IsSendSmsEnable = false;
        var result = await _userRepository.SendSmsCode(LoginUserPhone);
        if (!result.IsSuccess)
        {
            LoginErrorMessage = result.StatusMessage;
            ResetSmsButtonContent();
            return;
        }
        // 60 秒后可重新获取
        for (SendSmsSeconds = 60; SendSmsSeconds > 0; SendSmsSeconds--)
        {
            UpdateSendSmsButtonContent(SendSmsSeconds);
            await Task.Delay(1000);
        }
        ResetSmsButtonContent();
    }

    private void UpdateSendSmsButtonContent(int sec)
    {
        Execute.OnUIThread(() =>
        {
            SendSmsButtonContent = $"{sec}s";
        });
    }

    /// <summary>
    /// Runs on the UI thread and re-enables the button together with restoring its default text.
    /// </summary>
    private void ResetSmsButtonContent()
    {
        Execute.OnUIThread(() =>
        {
            IsSendSmsEnable = true;
            SendSmsButtonContent = "获取验证码";
        });
    }

    /// <summary>
    /// Recomputes SMS button availability from the typed text on each change.
    /// </summary>
    public void LoginPhoneChanged(string text)
    {
        IsSendSmsEnable = LoginVerification.Phone(text).IsSuccess;
    }

    Screen _forgetView;
    private int _sendSmsSeconds;
    private bool _isSendSmsEnable;
    private string _loadingWaitText;
    private bool _isShowForget;
    private bool _isShowNoUser;
    private BindableCollection<AccountInfo> _loginedAccounts;

    /// <summary>
    /// Resolves a recovery model, shows it in this window and activates it, then attaches
    /// callbacks. The close callback hides the form and clears ForgetView. The busy callback
    /// disables login and shows the given text.
    /// </summary>
    public async void ShowFindPwdWin()
    {
        IsShowForget = true;
        ForgetView = _lifetimeScope.Resolve<FindPasswordViewModel>();
        await ForgetView.ActivateAsync();
        if (ForgetView is FindPasswordViewModel model)
        {
            // The += reads the current delegate through the getter, combines it with this handler,
            // and stores the result through the setter.
            model.CloseAction += (success) =>
            {
                IsShowForget = false;
                ForgetView = null;
            };
            model.BusyAction += (busy, msg) =>
            {
                CanLogin = !busy;
                LoadingWaitText = msg;
            };
        }
    }

    /// <summary>
    /// Shows a fixed help text listing reasons an SMS code may not arrive.
    /// </summary>
    public void ShowHelp()
    {
        var str = "若您收不到验证码，请确认是否存在以下状况:\r\n1.请检查短信是否归类到垃圾通知。\r\n2.请检查短信是否被手机安全软件拦截。\r\n3.手机收件箱过满或内存不够，请清理收件箱后重启手机。\r\n4.您所处地区信号不好或接收短信时手机处于关机状态。\r\n5.若您使用双卡双待手机，请检查AB卡是否正确安放 (可尝试更换AB卡位置)。\r\n6.若您长时间未关机，请尝试关机重启。\r\n7.请检查手机是否欠费。";
        FenbeDorMessageBox.ShowMessage("收不到验证码说明", str);
    }

    /// <summary>
    /// Shows a message directing the user to call customer service to register.
    /// </summary>
    public void ShowRegiste()
    {
        FenbeDorMessageBox.ShowMessage("", "  立即拨打【13000000000】    \r\n    客服帮您一步完成注册");
    }
}
