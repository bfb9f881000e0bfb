using FenbeDor.IVUS.Client.Views;
using FenbeDor.StubServer.Api;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Login
{
    /// <summary>
    /// Jobs 3 and 4 (find password inside the sign-in window). FindUserPassword shows every outcome in MessageWindow
    /// (a WPF Window), so on Linux it fails as soon as it is called: its rules are tested through LoginVerification.
    /// </summary>
    public class FindPasswordTests : ClientApp
    {
        [Fact]
        public async Task Find_password_sends_code_counts_down_and_goes_back_to_login()
        {
            var login = Get<LoginViewModel>();
            login.ShowFindPwdWin();
            await Until(() => login.ForgetView is FindPasswordViewModel);
            var vm = (FindPasswordViewModel)login.ForgetView;
            Assert.True(login.IsShowForget);

            vm.UserPhone = "13800000000";
            vm.SendSmsCode();
            await Until(() => vm.SendSmsButtonContent == "60s");
            Assert.NotNull(Server.Services.GetRequiredService<ApiStore>().SmsCodes.GetValueOrDefault(vm.UserPhone));
            vm.SendSmsSenconds = 1; // 跳到倒计时最后一秒
            await Until(() => vm.SendSmsButtonContent == "获取验证码");

            vm.BackLoginPage(true);
            Assert.False(login.IsShowForget);
            Assert.Null(login.ForgetView);
        }

        [Theory]
        [InlineData("12345", "12345", "请输入长度大于6位的密码")]
        [InlineData("123456", "", "请确认密码")]
        [InlineData("123456", "1234567", "两次密码不一致")]
        [InlineData("123456", "123456", "")]
        public void New_password_must_be_confirmed(string password, string confirm, string message) =>
            Assert.Equal(message, LoginVerification.ComPwd(password, confirm).ErrorMessage);
    }
}
