using System;
using System.Net.NetworkInformation;
using ManageLiteAV;
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// Process-wide wrapper over the shared TRTC instance; adds device selection, device tests and
    /// room entry handling.
    /// </summary>
    public class TRTCCloudExtension : TRTCCloudImplement
    {
        public Action<int> OnSpeakTestAction { get; set; }


        public Action<int> OnMicTestAction { get; set; }

        private static object trtcLock = new object();


        /// <summary>
        /// Created lazily by Instance with double-checked locking, so only one wrapper ever
        /// registers as a callback.
        /// </summary>
        private static TRTCCloudExtension Singleton { get; set; }

        public static TRTCCloudExtension Instance
        {
            get
            {
                if (Singleton == null)
                {
                    lock (trtcLock)
                    {
                        if (Singleton == null)
                        {
                            Singleton = new TRTCCloudExtension();
                        }
                    }
                }

                return Singleton;
            }
        }

        /// <summary>
        /// Private so that all callers go through Instance and share one registered callback.
        /// </summary>
        private TRTCCloudExtension()
        {
            // 获取 Cloud 实例
            mTRTCCloud = ITRTCCloud.getTRTCShareInstance();
            // 设置消息监听器
            mTRTCCloud.addCallback(this);
        }

        /// <summary>
        /// On success, audio is always started and unmuted, while the camera follows the scene
        /// chosen in EnterRoom.
        /// </summary>
        public override void onEnterRoom(int result)
        {
            Console.WriteLine($"onEnterRoom:---------------------------{result}");
            if (result >= 0)
            {
                StartLocalAudio();
                MuteLocalAudio(false);

                //音视频模式，根据模式打开摄像头
                if (_trtcAppScene == TRTCAppScene.TRTCAppSceneVideoCall ||
                    _trtcAppScene == TRTCAppScene.TRTCAppSceneLIVE)
                {
                    MuteLocalVideo(false);
                }
                else
                {
                    //语音模式，先关闭摄像头
                    MuteLocalVideo(true);
                }
            }

            // The entry callback fires once per EnterRoom and is cleared, so a later entry needs a
            // fresh handler.
            OnEnterRoomCallBackAction?.Invoke(result >= 0);
            OnEnterRoomCallBackAction = null;
        }

        /// <summary>
        /// Stops local media and remote views before leaving, then drops the handlers and clears
        /// the room parameters through base.Dispose.
        /// </summary>
        public override void ExitRoom()
        {
            StopLocalPreview();
            StopLocalAudio();
            MuteLocalAudio(true);
            MuteLocalVideo(true);
            //停止接受音频和视频（停止观看画面）
            StopAllRemoteView();
            //退出房间
            mTRTCCloud?.exitRoom();

            OnRenderVideoFrameAction = null;
            OnEnterRoomCallBackAction = null;
            OnNetworkQualityCallAction = null;
            OnUserExitAction = null;
            OnEnterRoomCallBackAction = null;

            base.Dispose();
        }

        /// <summary>
        /// 获取麦克风或者扬声器设备列表
        /// </summary>
        /// <param name="deviceType">0是扬声器，1是麦克风设备</param>
        /// <returns></returns>
        public System.Collections.Generic.List<TIMDevice> GetAudioDevices(int deviceType)
        {
            // deviceType 0 selects speakers; any other value selects microphones.
            ITRTCDeviceCollection mics = deviceType == 0
                ? mTRTCCloud.getSpeakerDevicesList()
                : mTRTCCloud.getMicDevicesList();

            var result = new System.Collections.Generic.List<TIMDevice>();

            for (uint i = 0; i < mics.getCount(); i++)
            {
                result.Add(new TIMDevice
                {
                    Name = mics.getDeviceName(i),
                    //设备id
                    DeviceId = mics.getDevicePID(i)
                });
            }

            // The SDK collection is released once names and ids are copied out.
            mics.release();

            // Index 0 is always a "system default" entry with no DeviceId, so the list is never
            // empty.
            result.Insert(0, new TIMDevice
            {
                Name = "系统默认"
            });

            return result;
        }

        /// <summary>
        /// 获取当前选中的麦克风或者扬声器设备
        /// </summary>
        /// <param name="deviceType">0是扬声器，1是麦克风设备</param>
        /// <param name="id">设备id</param>
        /// <returns></returns>
        public string GetCurrentAudioDevice(int deviceType, out string id)
        {
            // The same id is both returned and written to the out parameter.
            var device = deviceType == 0
                ? mTRTCCloud.getCurrentSpeakerDevice()
                : mTRTCCloud.getCurrentMicDevice();
            id = device.getDevicePID();
            // The SDK device info is released once the id is copied out, as in GetAudioDevices.
            device.release();
            return id;
        }

        /// <summary>
        /// 设置麦克风或者扬声器设备
        /// </summary>
        /// <param name="deviceType">0是扬声器，1是麦克风设备</param>
        /// <param name="id">设备id</param>
        public void SetAudioDevice(int deviceType, string id)
        {
            // Any non-zero deviceType is treated as a microphone.
            if (deviceType == 0)
            {
                mTRTCCloud.setCurrentSpeakerDevice(id);
            }
            else
            {
                mTRTCCloud.setCurrentMicDevice(id);
            }
        }

        /// <summary>
        /// 设置扬声器音量
        /// </summary>
        /// <param name="volume"></param>
        public void SetPlayVolume(int volume)
        {
            mTRTCCloud.setAudioPlayoutVolume(volume);
            Console.WriteLine($"设置扬声器音量{volume}");
        }

        public int GetPlayVolume()
        {
            return mTRTCCloud.getAudioPlayoutVolume();
        }

        /// <summary>
        /// 设置麦克风音量
        /// </summary>
        /// <param name="volume"></param>
        public void SetInputVolume(int volume)
        {
            mTRTCCloud.setAudioCaptureVolume(volume);
            Console.WriteLine($"设置麦克风音量{volume}");
        }

        public int GetInputVolume()
        {
            return mTRTCCloud.getAudioCaptureVolume();
        }

        //启用扬声测试
        public void TestSpeak(string filePath, bool isStart)
        {
            if (isStart)
            {
                mTRTCCloud.startSpeakerDeviceTest(filePath);
            }
            else
            {
                mTRTCCloud.stopSpeakerDeviceTest();
            }
        }

        //启用麦克风测试
        // Tip:
        //  - （1）该接口会播放麦克风采集的声音。主播用户请慎用，以免造成回声干扰。
        //  - （2）该接口会触发 onTestMicVolume 回调。
        public void TestMic(bool isStart)
        {
            if (isStart)
            {
                // 500 is passed to the SDK as the mic test argument; onTestMicVolume reports the
                // levels.
                mTRTCCloud.startMicDeviceTest(500);
            }
            else
            {
                mTRTCCloud.stopMicDeviceTest();
            }
        }

        /// <summary>
        /// Forwards the test volume to the UI after the base class logs it.
        /// </summary>
        public override void onTestSpeakerVolume(uint volume)
        {
            base.onTestSpeakerVolume(volume);
            OnSpeakTestAction?.Invoke((int)volume);
        }

        public override void onTestMicVolume(uint volume)
        {
            base.onTestMicVolume(volume);
            OnMicTestAction?.Invoke((int)volume);
        }
    }
}
