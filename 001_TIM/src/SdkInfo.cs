namespace TIM
{
    /// <summary>
    /// Holds the application id and key read from configuration.
    /// </summary>
    public class SdkInfo
    {
        public int sdkAppID { get; set; }
        public string appKey { get; set; }
    }
}
