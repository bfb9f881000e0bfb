namespace TIM
{
    /// <summary>
    /// Property names double as JSON keys; the object-typed members serialize whatever shape is
    /// assigned.
    /// </summary>
    public class TIMSetConfig
    {
        public TIMLogLevel kTIMSetConfigLogLevel { get; set; }

        public TIMLogLevel kTIMSetConfigCackBackLogLevel { get; set; }

        public bool kTIMSetConfigIsLogOutputConsole { get; set; }

        public object kTIMSetConfigUserConfig { get; set; }

        public string kTIMSetConfigUserDefineData { get; set; }

        public object kTIMSetConfigHttpProxyInfo { get; set; }

        public object kTIMSetConfigSocks5ProxyInfo { get; set; }
    }
}
