namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// 接口返回的设备
    /// </summary>
    public class Device
    {
        public long? DeviceId { get; set; }
        public long? UserId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string RealRemoteUrl { get; set; }
        /// <summary>设备端用户</summary>
        public User User { get; set; }
    }

    /// <summary>
    /// 界面显示的设备
    /// </summary>
    public class DeviceModel
    {
        public long? DeviceId { get; set; }
        public long? UserId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// LocalRemark has no counterpart in Device, so it is not filled by mapping the API fields.
        /// </summary>
        public string LocalRemark { get; set; }
        public string RealRemoteUrl { get; set; }
        public User User { get; set; }
    }

    /// <summary>
    /// 最近连接的设备
    /// </summary>
    public class RecentlyDevice : DeviceModel
    {
        /// <summary>
        /// Adds IsAuthed, VertifyCode and CurUserId on top of DeviceModel.
        /// </summary>
        public bool IsAuthed { get; set; }
        public string VertifyCode { get; set; }
        public long? CurUserId { get; set; }
    }

    /// <summary>
    /// 摄像头流设备
    /// </summary>
    public class RtspDevice
    {
    }
}
