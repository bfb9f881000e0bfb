using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.ApiServices
{
    public enum PlatformEnum { PC }

    /// <summary>版本检查结果：已是最新、必须更新、可选更新</summary>
    public enum UpdateStatusEnum { LastVersion, MustUpdate, CanUpdate }

    public enum UploadModeEnum { Image }

    /// <summary>授权设备列表</summary>
    public class DeviceList
    {
        public List<Device> Devices { get; set; }
    }

    /// <summary>设备验证码校验结果</summary>
    public class DeviceCheckResult
    {
        public long DeviceId { get; set; }
    }

    /// <summary>上传文件结果</summary>
    public class UploadFileResult
    {
        public string Url { get; set; }
    }

    /// <summary>会议（房间）记录标识</summary>
    public class MeetUpTrace
    {
        /// <summary>
        /// Nullable so a reply without an id is distinguishable from 0.
        /// </summary>
        public long? MeetupId { get; set; }
    }

    public class PagedResult<T>
    {
        public List<T> Items { get; set; }
    }

    /// <summary>远程协助记录</summary>
    public class MeetRecord
    {
        public long MeetupId { get; set; }
        public long RoomId { get; set; }
        public long DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string DeviceCode { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>通话时长（秒）</summary>
        public int TotalTime { get; set; }
    }

    /// <summary>最新版本信息</summary>
    public class VersionInfo
    {
        /// <summary>
        /// LastVersion is 0, so a missing status reads as already up to date.
        /// </summary>
        public UpdateStatusEnum Status { get; set; }
        public string Name { get; set; }
        public string DownloadUrl { get; set; }
        public string Content { get; set; }
    }

    /// <summary>正版授权：软件授权、更换 logo 授权</summary>
    public class AppAuthInfo
    {
        /// <summary>
        /// A missing field reads as false, meaning not authorized.
        /// </summary>
        public bool AppAuth { get; set; }
        public bool LogoAuth { get; set; }
    }
}
