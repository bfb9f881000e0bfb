// Stand-in for Microsoft.MixedReality.WebRTC (not served here): the remote peer's video track. No media flows in the
// stand-in, so I420AVideoFrameReady is never raised.
namespace Microsoft.MixedReality.WebRTC
{
    public delegate void I420AVideoFrameDelegate(I420AVideoFrame frame);

    public class RemoteVideoTrack
    {
        public RemoteVideoTrack(string name) => Name = name;

        public string Name { get; }

#pragma warning disable CS0067
        public event I420AVideoFrameDelegate I420AVideoFrameReady;
#pragma warning restore CS0067
    }
}
