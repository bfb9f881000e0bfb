// Stand-in for Microsoft.MixedReality.WebRTC (not served here): a decoded I420 video frame (Y, U, V planes and strides).
namespace Microsoft.MixedReality.WebRTC
{
    public struct I420AVideoFrame
    {
        public uint width;
        public uint height;
        public IntPtr dataY;
        public IntPtr dataU;
        public IntPtr dataV;
        public int strideY;
        public int strideU;
        public int strideV;
    }
}
