namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// Both methods report through ApiResult rather than exceptions.
    /// </summary>
    public interface IVersionRepository
    {
        Task<ApiResult<VersionInfo>> CheckUpdate(string appKey, int code, PlatformEnum platform);
        Task<ApiResult<AppAuthInfo>> CheckAppAuth(string versionNum, string appOem, string appName, string type);
    }

    /// <summary>
    /// 版本更新与正版授权接口
    /// </summary>
    public class VersionRepository : IVersionRepository
    {
        private readonly ApiClient _api;

        public VersionRepository(ApiClient api) => _api = api;

        /// <summary>
        /// Only appKey is escaped. code is numeric, and platform is sent as its enum member name.
        /// </summary>
        public Task<ApiResult<VersionInfo>> CheckUpdate(string appKey, int code, PlatformEnum platform) =>
            _api.GetAsync<VersionInfo>($"api/version/check?appKey={Uri.EscapeDataString(appKey)}&code={code}&platform={platform}");

        /// <summary>
        /// The four strings are posted as a JSON body, so they need no escaping.
        /// </summary>
        public Task<ApiResult<AppAuthInfo>> CheckAppAuth(string versionNum, string appOem, string appName, string type) =>
            _api.PostAsync<AppAuthInfo>("api/version/app-auth", new { versionNum, appOem, appName, type });
    }
}
