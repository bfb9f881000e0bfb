using Microsoft.MixedReality.WebRTC;

namespace FenbeDorSignalr
{
    /// <summary>
    /// 设备视频帧回调
    /// </summary>
    public interface IETouchVideoFrameCallback
    {
        /// <summary>
        /// userId receives the deviceSno of the device that sent the frame.
        /// </summary>
        void OnFirstVideoFrameReady(string userId, I420AVideoFrame frame);
        void OnI420AVideoFrameReady(string userId, I420AVideoFrame frame);
    }
}
