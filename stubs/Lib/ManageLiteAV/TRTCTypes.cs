// 替身：TRTC 音视频 SDK（ManageLiteAV）中 001_TIM 与客户端用到的枚举和参数类型。
// Stand-in for the TRTC audio/video SDK (namespace ManageLiteAV): the enums and parameter types its callers name.
namespace ManageLiteAV
{
    public enum TRTCAppScene { TRTCAppSceneVideoCall, TRTCAppSceneLIVE, TRTCAppSceneAudioCall }
    public enum TRTCVideoResolution { TRTCVideoResolution_320_240 }
    public enum TRTCVideoResolutionMode { TRTCVideoResolutionModeLandscape }
    public enum TRTCQosControlMode { TRTCQosControlModeServer }
    public enum TRTCVideoQosPreference { TRTCVideoQosPreferenceClear }
    public enum TRTCVideoPixelFormat { TRTCVideoPixelFormat_Unknown, TRTCVideoPixelFormat_BGRA32 }
    public enum TRTCVideoBufferType { TRTCVideoBufferType_Unknown, TRTCVideoBufferType_Buffer }
    public enum TRTCQuality { TRTCQuality_Down, TRTCQuality_Bad, TRTCQuality_Vbad, TRTCQuality_Poor, TRTCQuality_Good, TRTCQuality_Excellent }
    public enum TXLiteAVError { }
    public enum TXLiteAVWarning { }
    public enum TRTCVideoStreamType { }
    public enum TRTCDeviceType { }
    public enum TRTCDeviceState { }

    /// <summary>进房参数</summary>
    public class TRTCParams
    {
        public uint sdkAppId;
        public uint roomId;
        public string userId;
        public string userSig;
    }

    /// <summary>视频编码参数</summary>
    public class TRTCVideoEncParam
    {
        public uint videoBitrate;
        public uint videoFps;
        public TRTCVideoResolution videoResolution;
        public TRTCVideoResolutionMode resMode;
    }

    /// <summary>网络流控参数</summary>
    public class TRTCNetworkQosParam
    {
        public TRTCQosControlMode controlMode;
        public TRTCVideoQosPreference preference;
    }

    public class TRTCQualityInfo { public TRTCQuality quality; }
    public class TRTCVideoFrame { }
    public class TRTCSpeedTestResult { }
    public class TRTCVolumeInfo { }
    public class TRTCStatistics { }
}
