// 替身：TRTC 音视频 SDK（ManageLiteAV）的主接口 ITRTCCloud 与设备信息接口，只含 001_TIM 调用的成员。
// Stand-in for the TRTC audio/video SDK's cloud interface and device interfaces (the members 001_TIM calls).
using System;

namespace ManageLiteAV
{
    /// <summary>设备信息，用完调用 release</summary>
    public interface ITRTCDeviceInfo
    {
        string getDevicePID();
        void release();
    }

    /// <summary>设备列表，用完调用 release</summary>
    public interface ITRTCDeviceCollection
    {
        uint getCount();
        string getDeviceName(uint index);
        string getDevicePID(uint index);
        void release();
    }

    public abstract class ITRTCCloud
    {
        private static readonly object sync = new object();
        private static ITRTCCloud shared;

        /// <summary>取进程内共享实例，没有时新建</summary>
        public static ITRTCCloud getTRTCShareInstance()
        {
            lock (sync) return shared ??= new TRTCCloudEngine();
        }

        /// <summary>销毁共享实例，下次取到的是新实例</summary>
        public static void destroyTRTCShareInstance()
        {
            lock (sync) shared = null;
        }

        public abstract void addCallback(ITRTCCloudCallback callback);
        public abstract void removeCallback(ITRTCCloudCallback callback);
        public abstract void enterRoom(ref TRTCParams param, TRTCAppScene scene);
        public abstract void exitRoom();
        public abstract void setDefaultStreamRecvMode(bool autoRecvAudio, bool autoRecvVideo);
        public abstract void setVideoEncoderParam(ref TRTCVideoEncParam param);
        public abstract void setNetworkQosParam(ref TRTCNetworkQosParam param);
        public abstract void startLocalPreview(IntPtr rendHwnd);
        public abstract void stopLocalPreview();
        public abstract void muteLocalVideo(bool mute);
        public abstract void startRemoteView(string userId, IntPtr rendHwnd);
        public abstract void stopRemoteView(string userId);
        public abstract void stopAllRemoteView();
        public abstract void startLocalAudio();
        public abstract void stopLocalAudio();
        public abstract void muteLocalAudio(bool mute);
        public abstract void setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback);
        public abstract void setRemoteVideoRenderCallback(string userId, TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback);
        public abstract ITRTCDeviceCollection getMicDevicesList();
        public abstract ITRTCDeviceCollection getSpeakerDevicesList();
        public abstract ITRTCDeviceInfo getCurrentMicDevice();
        public abstract ITRTCDeviceInfo getCurrentSpeakerDevice();
        public abstract void setCurrentMicDevice(string micId);
        public abstract void setCurrentSpeakerDevice(string speakerId);
        public abstract void setAudioCaptureVolume(int volume);
        public abstract int getAudioCaptureVolume();
        public abstract void setAudioPlayoutVolume(int volume);
        public abstract int getAudioPlayoutVolume();
        public abstract uint getCurrentSpeakerVolume();
        public abstract void startMicDeviceTest(uint interval);
        public abstract void stopMicDeviceTest();
        public abstract void startSpeakerDeviceTest(string testAudioFilePath);
        public abstract void stopSpeakerDeviceTest();
    }
}
