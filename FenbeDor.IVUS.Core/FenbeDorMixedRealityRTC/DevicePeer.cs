using FenbeDorSignalr;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;
using Microsoft.MixedReality.WebRTC;
using MixedRealityRTC;

namespace FenbeDorMixedRealityRTC
{
    /// <summary>
    /// 与设备的 WebRTC 连接：经集线器协商（设备发 offer，本端回 answer，双方交换 ICE 候选），
    /// 设备视频轨的 I420 帧交给视频回调（第一帧走 OnFirstVideoFrameReady）
    /// </summary>
    public class DevicePeer
    {
        private readonly RtcOptions _options;
        private IETouchVideoFrameCallback _callback;
        private PeerConnection _peer;
        /// <summary>
        /// This is reset by ClosePeerAsync, so each new connection sends its own first frame.
        /// </summary>
        private bool _firstFrameSent;

        public DevicePeer(IOptions<RtcOptions> options)
        {
            _options = options.Value;
        }

        /// <summary>
        /// 后设置的回调替换先前的
        /// </summary>
        public void SetVideoFrameCallBack(IETouchVideoFrameCallback callback) => _callback = callback;

        /// <summary>
        /// 在集线器连接上接收设备的 offer 与 ICE 候选
        /// </summary>
        public void Attach(HubConnection hub)
        {
            // Every offer builds a fresh connection through AnswerAsync.
            hub.On<string, string>("ReceiveOffer", (deviceSno, sdp) => AnswerAsync(hub, deviceSno, sdp));
            // Candidates that arrive while no peer exists are ignored.
            hub.On<string, string, int, string>("ReceiveIceCandidate", (deviceSno, sdpMid, sdpMlineIndex, candidate) =>
                _peer?.AddIceCandidate(new IceCandidate { SdpMid = sdpMid, SdpMlineIndex = sdpMlineIndex, Content = candidate }));
        }

        private async Task AnswerAsync(HubConnection hub, string deviceSno, string offer)
        {
            // The old connection is closed first, so a repeated offer replaces it and the
            // first-frame flag starts over.
            await ClosePeerAsync();
            var peer = new PeerConnection();
            await peer.InitializeAsync(new PeerConnectionConfiguration
            {
                IceServers = _options.IceServers.Select(url => new IceServer { Urls = { url } }).ToList()
            });
            // Sends are not awaited, so these event handlers return immediately.
            peer.LocalSdpReadytoSend += message => _ = hub.SendAsync("SendAnswer", deviceSno, message.Content);
            peer.IceCandidateReadytoSend += c => _ = hub.SendAsync("SendIceCandidate", deviceSno, c.SdpMid, c.SdpMlineIndex, c.Content);
            // This is subscribed before the remote description is set, because the device track is
            // added while the offer is applied.
            peer.VideoTrackAdded += track => track.I420AVideoFrameReady += frame => OnFrame(deviceSno, frame);
            // Assigned before negotiation so that candidates received meanwhile reach this peer.
            _peer = peer;
            await peer.SetRemoteDescriptionAsync(new SdpMessage { Type = SdpMessageType.Offer, Content = offer });
            // The answer arrives asynchronously through LocalSdpReadytoSend above.
            peer.CreateAnswer();
        }

        private void OnFrame(string deviceSno, I420AVideoFrame frame)
        {
            if (_firstFrameSent)
            {
                _callback?.OnI420AVideoFrameReady(deviceSno, frame);
                return;
            }
            // The flag is set even when no callback is registered, so that first frame is not
            // delivered later.
            _firstFrameSent = true;
            _callback?.OnFirstVideoFrameReady(deviceSno, frame);
        }

        public Task ClosePeerAsync()
        {
            _peer?.Close();
            _peer?.Dispose();
            _peer = null;
            // Cleared so that the next connection's first frame goes to OnFirstVideoFrameReady
            // again.
            _firstFrameSent = false;
            return Task.CompletedTask;
        }
    }
}
