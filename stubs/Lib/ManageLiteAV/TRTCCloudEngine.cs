// 替身：TRTC 音视频引擎与云端。只保存状态（音量、当前设备、房间、本地音视频开关），
// 进房/退房在调用返回之后（云端往返 AnswerDelay）回调 onEnterRoom/onExitRoom，远端用户（设备替身）进入本地用户的房间时
// 回调 onRemoteUserEnterRoom；回调交回进房时调用方的同步上下文（界面线程），没有时在线程池上。设备列表取本机的（可能为空），
// 没有任何媒体数据。
// Stand-in for the TRTC audio/video engine and cloud: keeps volumes, current devices and room state;
// enterRoom/exitRoom answer through onEnterRoom/onExitRoom after the call has returned, a remote user entering the local
// user's room is reported through onRemoteUserEnterRoom; device lists are the machine's; no media.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ManageLiteAV
{
    internal sealed class TRTCCloudEngine : ITRTCCloud
    {
        private readonly List<ITRTCCloudCallback> callbacks = new List<ITRTCCloudCallback>();
        private readonly Dictionary<string, ITRTCVideoRenderCallback> remoteViews = new Dictionary<string, ITRTCVideoRenderCallback>();
        private int captureVolume = 100, playoutVolume = 100;
        private string micId, speakerId;
        private SynchronizationContext context;

        /// <summary>云端应答的往返时间：应答总在调用返回之后到达</summary>
        private static readonly TimeSpan AnswerDelay = TimeSpan.FromMilliseconds(100);

        /// <summary>当前房间参数，null 表示不在房间</summary>
        internal TRTCParams Room { get; private set; }
        internal TRTCAppScene Scene { get; private set; }
        internal (bool Audio, bool Video) AutoRecv { get; private set; } = (true, true);
        internal TRTCVideoEncParam EncParam { get; private set; }
        internal TRTCNetworkQosParam QosParam { get; private set; }
        internal bool LocalPreview { get; private set; }
        internal bool LocalVideoMuted { get; private set; }
        internal bool LocalAudio { get; private set; }
        internal bool LocalAudioMuted { get; private set; }
        internal ITRTCVideoRenderCallback LocalRender { get; private set; }
        internal uint? MicTestInterval { get; private set; }
        internal string SpeakerTestFile { get; private set; }

        public override void addCallback(ITRTCCloudCallback callback)
        {
            if (!callbacks.Contains(callback)) callbacks.Add(callback);
        }

        public override void removeCallback(ITRTCCloudCallback callback) => callbacks.Remove(callback);

        /// <summary>参数不全（应用、房间号或用户为空）时进房失败，回调负数</summary>
        public override void enterRoom(ref TRTCParams param, TRTCAppScene scene)
        {
            bool valid = param != null && param.sdkAppId != 0 && param.roomId != 0 && !string.IsNullOrEmpty(param.userId);
            Room = valid ? param : null;
            Scene = scene;
            context = SynchronizationContext.Current;
            Answer(callback => callback.onEnterRoom(valid ? 0 : -1));
        }

        public override void exitRoom()
        {
            if (Room == null) return;
            Room = null;
            remoteViews.Clear();
            Answer(callback => callback.onExitRoom(0));
        }

        /// <summary>远端用户进入房间：本地用户此时在该房间才回调</summary>
        internal void RemoteUserEnter(uint roomId, string userId) => Answer(callback =>
        {
            if (Room?.roomId == roomId && Room.userId != userId) callback.onRemoteUserEnterRoom(userId);
        });

        private void Answer(Action<ITRTCCloudCallback> answer)
        {
            var target = context;
            Task.Delay(AnswerDelay).ContinueWith(_ =>
            {
                void Run(object state)
                {
                    foreach (var callback in callbacks.ToList()) answer(callback);
                }
                if (target != null) target.Post(Run, null);
                else Run(null);
            });
        }

        public override void setDefaultStreamRecvMode(bool autoRecvAudio, bool autoRecvVideo) => AutoRecv = (autoRecvAudio, autoRecvVideo);
        public override void setVideoEncoderParam(ref TRTCVideoEncParam param) => EncParam = param;
        public override void setNetworkQosParam(ref TRTCNetworkQosParam param) => QosParam = param;
        public override void startLocalPreview(IntPtr rendHwnd) => LocalPreview = true;
        public override void stopLocalPreview() => LocalPreview = false;
        public override void muteLocalVideo(bool mute) => LocalVideoMuted = mute;
        public override void startRemoteView(string userId, IntPtr rendHwnd) => remoteViews.TryAdd(userId, null);
        public override void stopRemoteView(string userId) => remoteViews.Remove(userId);
        public override void stopAllRemoteView() => remoteViews.Clear();
        public override void startLocalAudio() => LocalAudio = true;
        public override void stopLocalAudio() => LocalAudio = false;
        public override void muteLocalAudio(bool mute) => LocalAudioMuted = mute;

        public override void setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback) => LocalRender = callback;

        public override void setRemoteVideoRenderCallback(string userId, TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback)
        {
            if (remoteViews.ContainsKey(userId)) remoteViews[userId] = callback;
        }

        public override ITRTCDeviceCollection getMicDevicesList() => new DeviceCollection(AudioDevices.List(capture: true));
        public override ITRTCDeviceCollection getSpeakerDevicesList() => new DeviceCollection(AudioDevices.List(capture: false));
        public override ITRTCDeviceInfo getCurrentMicDevice() => new DeviceInfo(micId);
        public override ITRTCDeviceInfo getCurrentSpeakerDevice() => new DeviceInfo(speakerId);
        public override void setCurrentMicDevice(string micId) => this.micId = micId;
        public override void setCurrentSpeakerDevice(string speakerId) => this.speakerId = speakerId;
        public override void setAudioCaptureVolume(int volume) => captureVolume = volume;
        public override int getAudioCaptureVolume() => captureVolume;
        public override void setAudioPlayoutVolume(int volume) => playoutVolume = volume;
        public override int getAudioPlayoutVolume() => playoutVolume;
        public override uint getCurrentSpeakerVolume() => (uint)Math.Max(0, playoutVolume);

        // 没有媒体：测试只记下状态，不产生音量回调
        public override void startMicDeviceTest(uint interval) => MicTestInterval = interval;
        public override void stopMicDeviceTest() => MicTestInterval = null;
        public override void startSpeakerDeviceTest(string testAudioFilePath) => SpeakerTestFile = testAudioFilePath;
        public override void stopSpeakerDeviceTest() => SpeakerTestFile = null;

        private sealed class DeviceInfo : ITRTCDeviceInfo
        {
            private string id;
            public DeviceInfo(string id) => this.id = id;
            public string getDevicePID() => id;
            public void release() => id = null;
        }

        private sealed class DeviceCollection : ITRTCDeviceCollection
        {
            private List<(string Id, string Name)> devices;
            public DeviceCollection(List<(string Id, string Name)> devices) => this.devices = devices;
            public uint getCount() => (uint)devices.Count;
            public string getDeviceName(uint index) => devices[(int)index].Name;
            public string getDevicePID(uint index) => devices[(int)index].Id;
            public void release() => devices = new List<(string Id, string Name)>();
        }
    }
}
