// Stand-in for Microsoft.MixedReality.WebRTC's PeerConnection (not served here): a plain WebRTC engine in which the
// negotiation completes (remote offer taken, answer and one host ICE candidate produced, remote candidates taken).
// The device's screen is blank: once the answer is made, each remote video track raises black I420 frames of
// 640 x 480, 5 a second (FrameWidth, FrameHeight, FrameRate), until the connection closes.
using System.Runtime.InteropServices;

namespace Microsoft.MixedReality.WebRTC
{
    public class PeerConnection : IDisposable
    {
        private const int FrameWidth = 640, FrameHeight = 480, FrameRate = 5;

        private SdpMessage _remote;
        private readonly List<IceCandidate> _remoteCandidates = new();
        private readonly List<RemoteVideoTrack> _videoTracks = new();
        private readonly object _frameLock = new();
        private Timer _frameTimer;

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
                {
                    var track = new RemoteVideoTrack(line);
                    lock (_frameLock) _videoTracks.Add(track);
                    VideoTrackAdded?.Invoke(track);
                }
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
            StartBlankFrames();
            return true;
        }

        /// <summary>Black frames (Y 16, U and V 128) on every remote video track until Close.</summary>
        private void StartBlankFrames()
        {
            lock (_frameLock)
                _frameTimer ??= new Timer(_ =>
                {
                    RemoteVideoTrack[] tracks;
                    lock (_frameLock) tracks = _frameTimer == null ? [] : _videoTracks.ToArray();
                    foreach (var track in tracks) track.RaiseFrame(BlankFrame.Value);
                }, null, 0, 1000 / FrameRate);
        }

        // One black frame shared by all connections, kept for the life of the process: a handler may still read it.
        private static readonly Lazy<I420AVideoFrame> BlankFrame = new(() =>
        {
            int ySize = FrameWidth * FrameHeight, uvSize = ySize / 4;
            var planes = new byte[ySize + 2 * uvSize];
            Array.Fill(planes, (byte)16, 0, ySize);
            Array.Fill(planes, (byte)128, ySize, 2 * uvSize);
            var data = Marshal.AllocHGlobal(planes.Length);
            Marshal.Copy(planes, 0, data, planes.Length);
            return new I420AVideoFrame
            {
                width = FrameWidth, height = FrameHeight,
                dataY = data, dataU = data + ySize, dataV = data + ySize + uvSize,
                strideY = FrameWidth, strideU = FrameWidth / 2, strideV = FrameWidth / 2
            };
        });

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
            lock (_frameLock)
            {
                _frameTimer?.Dispose();
                _frameTimer = null;
                _videoTracks.Clear();
            }
        }

        public void Dispose() => Close();

        private static IEnumerable<string> MediaLines(string sdp) =>
            sdp.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("m="));
    }
}
