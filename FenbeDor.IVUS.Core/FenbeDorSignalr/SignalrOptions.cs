namespace FenbeDorSignalr
{
    /// <summary>
    /// SignalR 设置（配置节 "SignalrOptions"）
    /// </summary>
    public class SignalrOptions
    {
        /// <summary>
        /// 集线器地址，如 "http://127.0.0.1:5080/signalr"
        /// </summary>
        public string HubUrl { get; set; }
    }
}
