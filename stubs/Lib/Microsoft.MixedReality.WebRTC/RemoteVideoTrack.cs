// Stand-in for Microsoft.MixedReality.WebRTC (not served here): the remote peer's video track. Its frames are the
// blank ones PeerConnection raises once the negotiation completes.
namespace Microsoft.MixedReality.WebRTC
{
    public delegate void I420AVideoFrameDelegate(I420AVideoFrame frame);

    public class RemoteVideoTrack
    {
        public RemoteVideoTrack(string name) => Name = name;

        public string Name { get; }

        public event I420AVideoFrameDelegate I420AVideoFrameReady;

        internal void RaiseFrame(I420AVideoFrame frame) => I420AVideoFrameReady?.Invoke(frame);
    }
}
