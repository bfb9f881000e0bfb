namespace TIM
{
    /// <summary>
    /// 音频设备（DeviceId 为空表示系统默认）
    /// </summary>
    public class TIMDevice
    {
        public string Name { get; set; }
        public string DeviceId { get; set; }
    }
}
