/*
 * Validates login and password-reset input without side effects. Each method returns a
 * LoginVerificationResult that is either successful with an empty message, or failed with a
 * user-facing message for the first rule broken.
 */
using System.Text.RegularExpressions;

namespace FenbeDor.IVUS.Client.Views;

/// <summary>
/// 登录输入框验证
/// </summary>
public static class LoginVerification
{
    /// <summary>
    /// 验证手机
    /// </summary>
    /// <param name="loginUserPhone"></param>
    /// <returns></returns>
    public static LoginVerificationResult Phone(string loginUserPhone)
    {
        if (string.IsNullOrEmpty(loginUserPhone))
        {
            return new LoginVerificationResult(false, "请输入手机号码");
        }
        // Requires a leading 1, then a digit from 3 to 9, then nine more digits. For example,
        // 13812345678 matches as 1, 3 and 812345678, while 12812345678 fails on its second digit.
        if (!Regex.IsMatch(loginUserPhone, "^[1]+[3-9]+\\d{9}$"))
        {
            return new LoginVerificationResult(false, "请输入正确的手机号码");
        }

        return new LoginVerificationResult(true);
    }

    /// <summary>
    /// 验证短信验证码
    /// </summary>
    /// <param name="smsCode"></param>
    /// <returns></returns>
    public static LoginVerificationResult SmsCode(string smsCode)
    {
        // Only presence is checked, so any non-empty code passes.
        if (string.IsNullOrEmpty(smsCode))
        {
            return new LoginVerificationResult(false, "请输入验证码");
        }
        return new LoginVerificationResult(true);
    }

    /// <summary>
    /// 验证密码
    /// </summary>
    /// <param name="password"></param>
    /// <returns></returns>
    public static LoginVerificationResult Pwd(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            return new LoginVerificationResult(false, "请输入密码");
        }
        // A password of length 6 passes and one of length 5 fails.
        if (password.Length < 6)
        {
            return new LoginVerificationResult(false, "请输入长度大于6位的密码");
        }
        return new LoginVerificationResult(true);
    }

    /// <summary>
    /// 验证密码和确认密码
    /// </summary>
    /// <param name="password"></param>
    /// <param name="comUserPwd"></param>
    /// <returns></returns>
    public static LoginVerificationResult ComPwd(string password, string comUserPwd)
    {
        // The password itself is checked first, so its error takes precedence over a missing or
        // mismatched confirmation.
        var result = Pwd(password);
        if (!result.IsSuccess) return result;

        if (string.IsNullOrEmpty(comUserPwd))
        {
            return new LoginVerificationResult(false, "请确认密码");
        }
        // The comparison is ordinal and case-sensitive.
        if (password != comUserPwd)
        {
            return new LoginVerificationResult(false, "两次密码不一致");
        }
        return new LoginVerificationResult(true);
    }
}

public class LoginVerificationResult
{
    /// <summary>
    /// The parameterless constructor leaves IsSuccess false and ErrorMessage null.
    /// </summary>
    public LoginVerificationResult()
    {
    }

    public LoginVerificationResult(bool res)
    {
        IsSuccess = res;
        ErrorMessage = "";
    }

    public LoginVerificationResult(bool res, string error)
    {
        IsSuccess = res;
        ErrorMessage = error;
    }

    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
}
