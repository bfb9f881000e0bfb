// Stand-in for Microsoft.MixedReality.WebRTC's PeerConnection (not served here): a plain WebRTC engine in which the
// negotiation completes (remote offer taken, answer and one host ICE candidate produced, remote candidates taken)
// and no media flows.
namespace Microsoft.MixedReality.WebRTC
{
    public class PeerConnection : IDisposable
    {
        private SdpMessage _remote;
        private readonly List<IceCandidate> _remoteCandidates = new();

        public event Action<SdpMessage> LocalSdpReadytoSend;
        public event Action<IceCandidate> IceCandidateReadytoSend;
        public event Action<RemoteVideoTrack> VideoTrackAdded;

        public bool Initialized { get; private set; }

        public Task InitializeAsync(PeerConnectionConfiguration config = null, CancellationToken token = default)
        {
            Initialized = true;
            return Task.CompletedTask;
        }

        /// <summary>Takes the remote offer/answer; each video m-line of an offer adds a remote video track.</summary>
        public Task SetRemoteDescriptionAsync(SdpMessage message)
        {
            if (!Initialized) throw new InvalidOperationException("PeerConnection is not initialized.");
            _remote = message;
            if (message.Type == SdpMessageType.Offer)
                foreach (var line in MediaLines(message.Content).Where(l => l.StartsWith("m=video")))
                    VideoTrackAdded?.Invoke(new RemoteVideoTrack(line));
            return Task.CompletedTask;
        }

        /// <summary>Answers the remote offer (receive only, same m-lines), then offers one host candidate.</summary>
        public bool CreateAnswer()
        {
            if (_remote?.Type != SdpMessageType.Offer) return false;
            var lines = MediaLines(_remote.Content).Select(l => l + "\r\na=recvonly\r\n");
            LocalSdpReadytoSend?.Invoke(new SdpMessage
            {
                Type = SdpMessageType.Answer,
                Content = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=-\r\nt=0 0\r\n" + string.Concat(lines)
            });
            IceCandidateReadytoSend?.Invoke(new IceCandidate
            {
                SdpMid = "0", SdpMlineIndex = 0, Content = "candidate:1 1 UDP 2122260223 127.0.0.1 50001 typ host"
            });
            return true;
        }

        public void AddIceCandidate(IceCandidate candidate)
        {
            if (_remote == null) throw new InvalidOperationException("No remote description.");
            _remoteCandidates.Add(candidate);
        }

        public void Close()
        {
            Initialized = false;
            _remote = null;
            _remoteCandidates.Clear();
        }

        public void Dispose() => Close();

        private static IEnumerable<string> MediaLines(string sdp) =>
            sdp.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("m="));
    }
}
