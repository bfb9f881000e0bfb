namespace MixedRealityRTC
{
    /// <summary>
    /// WebRTC 设置（配置节 "RtcOptions"）
    /// </summary>
    public class RtcOptions
    {
        /// <summary>
        /// ICE 服务器地址，如 "stun:host:3478"
        /// </summary>
        public List<string> IceServers { get; set; } = new();
    }
}
