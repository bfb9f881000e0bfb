using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.ApiServices
{
    public interface IDeviceRepository
    {
        Task<ApiResult<Device>> GetDeviceInfo(long deviceId);
        Task<ApiResult<DeviceList>> GetAuthedDevices(long userId);
        /// <summary>设备码是否存在</summary>
        Task<ApiResult<bool>> CheckDeviceCode(string code);
        /// <summary>当前用户是否有该设备的授权</summary>
        Task<ApiResult<bool>> CheckDeviceAuthed(string code);
        /// <summary>校验设备验证码，成功返回设备 Id</summary>
        Task<ApiResult<DeviceCheckResult>> CheckDevicePwd(string code, string verificationCode);
    }

    /// <summary>
    /// 设备接口
    /// </summary>
    public class DeviceRepository : IDeviceRepository
    {
        private readonly ApiClient _api;

        public DeviceRepository(ApiClient api) => _api = api;

        public Task<ApiResult<Device>> GetDeviceInfo(long deviceId) => _api.GetAsync<Device>($"api/device/{deviceId}");

        public Task<ApiResult<DeviceList>> GetAuthedDevices(long userId) => _api.GetAsync<DeviceList>($"api/device/authed?userId={userId}");

        public Task<ApiResult<bool>> CheckDeviceCode(string code) =>
            _api.GetAsync<bool>($"api/device/check-code?code={Uri.EscapeDataString(code ?? "")}");

        public Task<ApiResult<bool>> CheckDeviceAuthed(string code) =>
            _api.GetAsync<bool>($"api/device/check-authed?code={Uri.EscapeDataString(code ?? "")}");

        public Task<ApiResult<DeviceCheckResult>> CheckDevicePwd(string code, string verificationCode) =>
            _api.PostAsync<DeviceCheckResult>("api/device/check-pwd", new { code, verifyCode = verificationCode });
    }
}
