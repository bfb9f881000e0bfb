// Stand-in for Microsoft.MixedReality.WebRTC (not served here): the signalling messages (SDP offer/answer, ICE candidate).
namespace Microsoft.MixedReality.WebRTC
{
    public enum SdpMessageType { Offer, Answer }

    public class SdpMessage
    {
        public SdpMessageType Type { get; set; }
        public string Content { get; set; }
    }

    public class IceCandidate
    {
        public string SdpMid { get; set; }
        public int SdpMlineIndex { get; set; }
        public string Content { get; set; }
    }
}
