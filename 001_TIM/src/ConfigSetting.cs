using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// Root model for the JSON config file; property names match the JSON keys as written.
    /// </summary>
    public class ConfigSetting
    {
        public SdkConfig sdkConfig { get; set; }

        public TIMSetConfig tIMSetConfig { get; set; }

    }
}
