using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// Each call returns the server's status in ApiResult instead of throwing on a failed request.
    /// </summary>
    public interface IUserRepository
    {
        /// <summary>
        /// passwordSign is sent as the password field, so callers pass the already-signed value,
        /// not the plain password.
        /// </summary>
        Task<ApiResult<bool>> Login(string phone, string passwordSign);
        Task<ApiResult<bool>> LoginBySms(string phone, string smsCode);
        /// <summary>发送短信验证码（登录、找回密码）</summary>
        Task<ApiResult<bool>> SendSmsCode(string phone);
        Task<ApiResult<UserInfo>> GetSelfInfo();
        Task<ApiResult<UserSignInfo>> GetUserSignAsync(string timIdentifier, int sdkAppId);
        Task<ApiResult<UploadFileResult>> UploadFile(UploadModeEnum mode, string filePath);
        Task<ApiResult<UserInfo>> ModifyUserInfo(long? userId, string nickName, int? userType, long? deptId, string remark, string avatar);
        Task<ApiResult<bool>> ForgetPassword(string phone, string smsCode, string passwordSign);
    }

    /// <summary>
    /// 用户接口；登录成功后保存令牌
    /// </summary>
    public class UserRepository : IUserRepository
    {
        private readonly ApiClient _api;

        public UserRepository(ApiClient api) => _api = api;

        /// <summary>
        /// Login and LoginBySms both pass through KeepToken, so either one replaces the token for
        /// every later request on this ApiClient.
        /// </summary>
        public async Task<ApiResult<bool>> Login(string phone, string passwordSign) =>
            KeepToken(await _api.PostAsync<string>("api/user/login", new { phone, password = passwordSign }));

        public async Task<ApiResult<bool>> LoginBySms(string phone, string smsCode) =>
            KeepToken(await _api.PostAsync<string>("api/user/login-sms", new { phone, smsCode }));

        /// <summary>登录返回的数据是令牌</summary>
        private ApiResult<bool> KeepToken(ApiResult<string> result)
        {
            // A failed login leaves the previous token in place.
            if (result.IsSuccess)
                _api.Token = result.Data;
            // Data becomes the success flag, and the token string is not returned to the caller.
            return new ApiResult<bool> { StatusCode = result.StatusCode, StatusMessage = result.StatusMessage, Data = result.IsSuccess };
        }

        public Task<ApiResult<bool>> SendSmsCode(string phone) => _api.PostAsync<bool>("api/user/sms", new { phone });

        public Task<ApiResult<UserInfo>> GetSelfInfo() => _api.GetAsync<UserInfo>("api/user/self");

        /// <summary>
        /// The identifier is escaped because it goes into the query string. For example, "a b"
        /// becomes "a%20b". sdkAppId is an int and needs no escaping.
        /// </summary>
        public Task<ApiResult<UserSignInfo>> GetUserSignAsync(string timIdentifier, int sdkAppId) =>
            _api.GetAsync<UserSignInfo>($"api/user/sign?identifier={Uri.EscapeDataString(timIdentifier)}&sdkAppId={sdkAppId}");

        public async Task<ApiResult<UploadFileResult>> UploadFile(UploadModeEnum mode, string filePath)
        {
            // The whole file is read into memory before sending. The parts are disposed only after
            // the awaited post below has finished.
            using var content = new MultipartFormDataContent
            {
                { new StringContent(mode.ToString()), "mode" },
                { new ByteArrayContent(await File.ReadAllBytesAsync(filePath)), "file", Path.GetFileName(filePath) }
            };
            // The content is awaited here rather than returned as a task, because returning it
            // would dispose the content before the request is sent.
            return await _api.PostAsync<UploadFileResult>("api/file/upload", content);
        }

        /// <summary>
        /// Null arguments are still placed in the body; the serializer decides how they appear.
        /// </summary>
        public Task<ApiResult<UserInfo>> ModifyUserInfo(long? userId, string nickName, int? userType, long? deptId, string remark, string avatar) =>
            _api.PostAsync<UserInfo>("api/user/modify", new { userId, nickName, userType, deptId, remark, avatar });

        /// <summary>
        /// As with Login, the password field carries the signed value.
        /// </summary>
        public Task<ApiResult<bool>> ForgetPassword(string phone, string smsCode, string passwordSign) =>
            _api.PostAsync<bool>("api/user/forget-password", new { phone, smsCode, password = passwordSign });
    }
}
