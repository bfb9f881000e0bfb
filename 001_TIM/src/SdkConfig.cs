using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// Property names are kept as the JSON keys, so renaming one breaks deserialization.
    /// </summary>
    public class SdkConfig
    {
        public string kTIMSdkConfigConfigFilePath { get; set; }
        public string kTIMSdkConfigLogFilePath { get; set; }
        public string kTIMSdkConfigJavaVM { get; set; }
    }
}
