namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 接口返回结果，StatusCode 为 "000000" 表示成功
    /// </summary>
    public class ApiResult<T>
    {
        public const string Success = "000000";

        /// <summary>
        /// Exact ordinal comparison; a null or missing StatusCode counts as failure.
        /// </summary>
        public bool IsSuccess => StatusCode == Success;
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public T Data { get; set; }
    }
}
