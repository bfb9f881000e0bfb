// Stand-in for Microsoft.MixedReality.WebRTC (not served here): the peer connection's settings (ICE servers).
namespace Microsoft.MixedReality.WebRTC
{
    public class IceServer
    {
        public List<string> Urls { get; set; } = new();
    }

    public class PeerConnectionConfiguration
    {
        public List<IceServer> IceServers { get; set; } = new();
    }
}
