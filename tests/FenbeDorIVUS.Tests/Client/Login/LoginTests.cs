using Caliburn.Micro;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using FenbeDor.StubServer.Api;
using FenbeDorSignalr;
using Microsoft.Extensions.DependencyInjection;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Login
{
    /// <summary>Jobs 2 and 3 (sign-in window): sign in by password or SMS code, send the code and count down.</summary>
    public class LoginTests : ClientApp
    {
        const string Phone = "13800000000";

        /// <summary>The login model with its view loaded, as the window shows it.</summary>
        LoginViewModel LoginModel(string phone)
        {
            var vm = Get<LoginViewModel>();
            ((IViewAware)vm).AttachView(new object());
            vm.LoginUserPhone = phone;
            // No view raises the phone-changed handler, so it is called by hand.
            vm.LoginPhoneChanged(phone);
            vm.IsSavePassword = false; // true reaches DPAPI, Windows only
            return vm;
        }

        /// <summary>
        /// This stays null until the server has sent a code to Phone.
        /// </summary>
        string SentCode => Server.Services.GetRequiredService<ApiStore>().SmsCodes.GetValueOrDefault(Phone);

        /// <summary>Signs in and waits for the shell, then leaves it as its deactivation does (without ending the process).</summary>
        async Task SignInShowsShell(LoginViewModel vm)
        {
            vm.Login();
            // CanLogin is false while a login runs and true again once it ends, whatever the
            // outcome.
            await Until(() => vm.CanLogin);
            var shell = Windows.Last<ShellViewModel>();
            Assert.NotNull(shell);
            Assert.Equal("", vm.LoginErrorMessage);
            Assert.Equal("doctor_1", Get<User>().TimIdentifier);
            Assert.False(string.IsNullOrEmpty(Get<TimConfig>().UserSign));
            // Sign-in started SignalR, the IM SDK and the worker. All of them are process-wide, so
            // they are stopped here for the next test.
            await Get<FenbeDorSignalrSDK>().UnInitAsync();
            TImSdkService.GetInstance.TIMLogout();
            TImSdkService.GetInstance.UnInitTImSdk();
            Get<TimMessageWorkerThread>().UnInit();
        }

        [Fact]
        public async Task Password_sign_in_saves_settings_loads_user_and_sign_and_shows_shell()
        {
            var vm = LoginModel(Phone);
            vm.LoginPassword = "123456";
            await SignInShowsShell(vm);
            // Nothing is saved as the password because IsSavePassword was set to false.
            Assert.Equal((Phone, "", false), (FenbeDorSettings.Config.Account, FenbeDorSettings.Config.Password, FenbeDorSettings.Config.IsSavePwd));
        }

        [Fact]
        public async Task Sms_code_is_sent_counted_down_and_signs_in()
        {
            var vm = LoginModel(Phone);
            // This task runs through the whole countdown and is awaited at the end.
            var sending = vm.SendSmsEvent();
            await Until(() => vm.SendSmsButtonContent == "60s");
            Assert.False(vm.IsSendSmsEnable);
            var code = SentCode;
            Assert.NotNull(code);
            vm.LoginPhoneChanged(Phone); // 倒计时中改动号码框：不再发送
            Assert.True(vm.IsSendSmsEnable);
            // With the countdown still running, a second send returns at once without a request.
            Assert.True(vm.SendSmsEvent().IsCompleted);

            vm.IsShowSmsLogin = true;
            vm.LoginSmsCode = code;
            await SignInShowsShell(vm);

            vm.SendSmsSeconds = 1; // 跳到倒计时最后一秒
            await sending;
            Assert.Equal(("获取验证码", true), (vm.SendSmsButtonContent, vm.IsSendSmsEnable));
        }

        /// <summary>
        /// A null password with a non-null code selects SMS login. "654321" is a well-formed but
        /// wrong password for the seeded doctor.
        /// </summary>
        [Theory]
        [InlineData("", "123456", null, "请输入手机号码")]
        [InlineData("1380000000", "123456", null, "请输入正确的手机号码")]
        [InlineData(Phone, "", null, "请输入密码")]
        [InlineData(Phone, "12345", null, "请输入长度大于6位的密码")]
        [InlineData(Phone, "654321", null, "密码错误")]
        [InlineData(Phone, null, "", "请输入验证码")]
        [InlineData(Phone, null, "000000", "验证码错误")]
        public async Task Sign_in_is_refused_with_its_message(string phone, string password, string smsCode, string message)
        {
            var vm = LoginModel(phone);
            (vm.LoginPassword, vm.IsShowSmsLogin, vm.LoginSmsCode) = (password, smsCode != null, smsCode);
            vm.Login();
            await Until(() => vm.CanLogin);
            Assert.Equal(message, vm.LoginErrorMessage);
            // A refused login shows no window.
            Assert.Empty(Windows.Shown);
        }

        /// <summary>
        /// An unregistered number gets a message and an enabled button. A malformed one gets no
        /// message and a disabled button. Neither gets a code.
        /// </summary>
        [Theory]
        [InlineData("13900000000", "该手机号未注册")]
        [InlineData("1380000", "")]
        public async Task Sms_code_not_sent_leaves_button_ready(string phone, string message)
        {
            var vm = LoginModel(phone);
            await vm.SendSmsEvent();
            Assert.Equal((message, "获取验证码"), (vm.LoginErrorMessage, vm.SendSmsButtonContent));
            Assert.Equal(message != "", vm.IsSendSmsEnable);
            Assert.Null(SentCode);
        }

        [Fact]
        public void An_empty_settings_file_reads_as_new_settings_and_is_written_again()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var (path, config) = (typeof(FenbeDorSettings).GetField("_path", flags), typeof(FenbeDorSettings).GetField("_config", flags));
            var (oldPath, oldConfig) = (path.GetValue(null), config.GetValue(null));
            var file = Path.GetTempFileName();   // exists, empty
            path.SetValue(null, file);
            // A null config forces the next read to load from the swapped path; finally puts both
            // fields back for the other tests.
            config.SetValue(null, null);
            try
            {
                Assert.Null(FenbeDorSettings.Config.Account);
                // The rewritten file holds Base64 of UTF-8 JSON, so it decodes to text that starts
                // with "{".
                Assert.StartsWith("{", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(file))));
            }
            finally
            {
                path.SetValue(null, oldPath);
                config.SetValue(null, oldConfig);
                File.Delete(file);
            }
        }
    }
}
