using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;

namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 后台接口的 HTTP 客户端（单例），保存登录返回的令牌并随后续请求发送
    /// </summary>
    public class ApiClient
    {
        /// <summary>后台地址的配置项</summary>
        public const string BaseUrlKey = "ApiOptions:BaseUrl";

        private readonly HttpClient _http;

        public string Token { get; set; }

        public ApiClient(IConfiguration configuration)
        {
            var baseUrl = configuration[BaseUrlKey];
            // BaseUrl must be set; the forced trailing slash makes relative paths append to its
            // path instead of replacing its last segment.
            _http = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/") };
        }

        public Task<ApiResult<T>> GetAsync<T>(string url) => SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, url));

        public Task<ApiResult<T>> PostAsync<T>(string url, object body) => PostAsync<T>(url, JsonContent.Create(body));

        public Task<ApiResult<T>> PostAsync<T>(string url, HttpContent content) =>
            SendAsync<T>(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });

        private async Task<ApiResult<T>> SendAsync<T>(HttpRequestMessage request)
        {
            // The request, content included, is disposed once the reply has been read.
            using (request)
            {
                // The token is read per request, so setting it after login affects all later calls
                // on this shared client.
                if (Token != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
                using var response = await _http.SendAsync(request);
                // Non-success HTTP statuses throw HttpRequestException; ApiResult covers only
                // replies with a success status.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<ApiResult<T>>();
            }
        }
    }
}
