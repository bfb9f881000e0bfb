namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// TIM 登录配置（单例）
    /// </summary>
    public class TimConfig
    {
        public int SdkAppId { get; set; }
        public string UserSign { get; set; }

        /// <summary>
        /// 用接口返回的签名刷新
        /// </summary>
        public void Update(UserSignInfo info)
        {
            SdkAppId = info.SdkAppId;
            UserSign = info.UserSign;
        }
    }

    /// <summary>
    /// TIM 用户签名（GetUserSignAsync 的返回数据）
    /// </summary>
    public class UserSignInfo
    {
        public int SdkAppId { get; set; }
        public string UserSign { get; set; }
    }
}
