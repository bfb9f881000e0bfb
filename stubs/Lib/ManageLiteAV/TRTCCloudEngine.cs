// 替身：TRTC 音视频引擎与云端。只保存状态（音量、当前设备、房间、本地音视频开关），
// 进房/退房时回调 onEnterRoom/onExitRoom，设备列表取本机的（可能为空），没有任何媒体数据。
// Stand-in for the TRTC audio/video engine and cloud: keeps volumes, current devices and room state;
// enterRoom/exitRoom call onEnterRoom/onExitRoom on the added callbacks; device lists are the machine's; no media.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManageLiteAV
{
    internal sealed class TRTCCloudEngine : ITRTCCloud
    {
        private readonly List<ITRTCCloudCallback> callbacks = new List<ITRTCCloudCallback>();
        private readonly Dictionary<string, ITRTCVideoRenderCallback> remoteViews = new Dictionary<string, ITRTCVideoRenderCallback>();
        private int captureVolume = 100, playoutVolume = 100;
        private string micId, speakerId;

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
            foreach (var callback in callbacks.ToList()) callback.onEnterRoom(valid ? 0 : -1);
        }

        public override void exitRoom()
        {
            if (Room == null) return;
            Room = null;
            remoteViews.Clear();
            foreach (var callback in callbacks.ToList()) callback.onExitRoom(0);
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
            private readonly string id;
            public DeviceInfo(string id) => this.id = id;
            public string getDevicePID() => id;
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
