using System;
using ManageLiteAV;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.NetworkInformation;

namespace TIM
{
    /// <summary>
    /// Bridges the SDK callback interfaces to Action properties and holds per-room parameters;
    /// subclasses override entry, exit and test callbacks.
    /// </summary>
    public class TRTCCloudImplement : ITRTCCloudCallback, ITRTCVideoRenderCallback, IDisposable
    {
        protected ITRTCCloud mTRTCCloud;
        protected TRTCParams _trtcParams;

        protected TRTCAppScene _trtcAppScene;

        protected TRTCVideoEncParam encParams;

        protected TRTCNetworkQosParam qosParams;

        //音视频进入房间回调
        public Action<bool> OnEnterRoomCallBackAction { get; set; }

        // 是否存在可播放的主路画面
        public Action<string, bool> OnUserVideoAvailableAction { get; set; }

        //网络质量
        public Action<int> OnNetworkQualityCallAction { get; set; }

        //用户退出
        public Action<string, int> OnUserExitAction { get; set; }

        /// <summary>
        ///  有用户加入当前房间
        /// </summary>
        public Action<string> OnUserEnterRoomAction { get; set; }

        // 本地视频回调
        public Action<string, TRTCVideoStreamType, TRTCVideoFrame> OnRenderVideoFrameAction { get; set; }

        /// <summary>
        /// 和服务器连接丢失
        /// </summary>
        public Action OnConnectionLostAction { get; set; }

        /// <summary>
        /// 和服务器连接恢复
        /// </summary>
        public Action OnConnectionRecoveryAction { get; set; }

        protected string UserId { get; set; }

        /// <summary>
        /// 设置视频编码参数
        /// </summary>
        private void SetEncParams()
        {
            // Fixed low-bandwidth profile: 320x240 landscape at 15 fps and 100 kbps; applied only
            // in video scenes.
            encParams = new TRTCVideoEncParam()
            {
                videoBitrate = 100, //视频分辨率的目标码率（kbps）。
                videoFps = 15, //视频采集帧率（FPS）。
                videoResolution = TRTCVideoResolution.TRTCVideoResolution_320_240, //视频采集分辨率。
                // 视频分辨率模式（横屏）。
                resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape
            };

            mTRTCCloud.setVideoEncoderParam(ref encParams);
        }

        private void SetQosParam()
        {
            // Lets the server drive QoS and favour clarity over smoothness.
            qosParams = new TRTCNetworkQosParam()
            {
                controlMode = TRTCQosControlMode.TRTCQosControlModeServer,
                preference = TRTCVideoQosPreference.TRTCVideoQosPreferenceClear,
            };

            mTRTCCloud.setNetworkQosParam(ref qosParams);
        }

        /// <summary>
        /// SetTrtcParams
        /// </summary>
        /// <param name="sdkAppId"></param>
        /// <param name="roomId"></param>
        /// <param name="userId"></param>
        /// <param name="userSign"></param>
        private void SetTrtcParams(int sdkAppId, uint roomId, string userId, string userSign)
        {
            // UserId is kept so ExitRoom can report this user leaving.
            UserId = userId;
            _trtcParams = new TRTCParams()
            {
                sdkAppId = (uint)sdkAppId,
                roomId = roomId, //需要进入的房间号
                userId = userId,
                userSig = userSign
            };
        }

        /// <summary>
        /// 进入房间
        /// </summary>
        /// <param name="sdkAppId"></param>
        /// <param name="roomId"></param>
        /// <param name="userId"></param>
        /// <param name="userSign"></param>
        public void EnterRoom(int sdkAppId, uint roomId, string userId, string userSign,
            TRTCAppScene tRTCAppScene = TRTCAppScene.TRTCAppSceneVideoCall)
        {
            // The scene is stored before entering because onEnterRoom uses it to decide whether
            // the camera is unmuted.
            _trtcAppScene = tRTCAppScene;
            //视频模式下设置编码参数
            if (_trtcAppScene == TRTCAppScene.TRTCAppSceneVideoCall ||
                _trtcAppScene == TRTCAppScene.TRTCAppSceneLIVE)
            {
                SetEncParams();
            }

            SetQosParam();
            SetTrtcParams(sdkAppId, roomId, userId, userSign);
            // The result arrives asynchronously through onEnterRoom.
            mTRTCCloud.enterRoom(ref _trtcParams, _trtcAppScene);
        }

        /// <summary>
        /// 进入语音通话房间
        /// </summary>
        /// <param name="sdkAppId"></param>
        /// <param name="roomId"></param>
        /// <param name="userId"></param>
        /// <param name="userSign"></param>
        public void EnterVoiceRoom(int sdkAppId, uint roomId, string userId, string userSign)
        {
            // Audio scene: no encoder parameters are set, and auto-receive of remote audio and
            // video is turned off before entering.
            _trtcAppScene = TRTCAppScene.TRTCAppSceneAudioCall;

            SetQosParam();

            SetTrtcParams(sdkAppId, roomId, userId, userSign);
            
            mTRTCCloud.setDefaultStreamRecvMode(false, false);
            mTRTCCloud.enterRoom(ref _trtcParams, _trtcAppScene);
        }

        /// <summary>
        /// 退出语音房间
        /// </summary>
        public void ExitVoiceRoom()
        {
            // Unlike ExitRoom, this leaves remote views and local preview as they are.
            StopLocalAudio();
            MuteLocalAudio(true);
            MuteLocalVideo(true);
            //退出房间
            mTRTCCloud?.exitRoom();

            OnUserExitAction = null;
            OnEnterRoomCallBackAction = null;

            Dispose();
        }

        // 已加入房间的事件回调
        public virtual void onEnterRoom(int result)
        {
            Console.WriteLine("已加入房间的回调:---------------------------");
        }

        // 当前用户离开房间
        public virtual void ExitRoom()
        {
            Console.WriteLine("自己退出房间:---------------------------");
            // Reports this user's own exit with reason 0 through the same handler used for remote
            // users.
            OnUserExitAction?.Invoke(UserId, 0);
        }

        // 离开房间的事件回调
        public void onExitRoom(int reason)
        {
            Console.WriteLine("离开房间的事件回调:---------------------------");
            Console.WriteLine($"onExitRoom----{reason}");
        }

        //切换角色的事件回调
        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {
            Console.WriteLine("切换角色结果回调:---------------------------");
        }

        //请求跨房通话（主播 PK）的结果回调
        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {
            Console.WriteLine("请求跨房通话（主播 PK）的结果回调:---------------------------");
        }

        // 结束跨房通话（主播 PK）的结果回调
        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {
            Console.WriteLine("结束跨房通话（主播 PK）的结果回调:---------------------------");
        }

        /// 有用户加入当前房间
        public void onRemoteUserEnterRoom(string userId)
        {
            Console.WriteLine("有用户加入当前房间:---------------------------" + userId);
            OnUserEnterRoomAction?.Invoke(userId);
        }

        // 有用户离开当前房间
        public void onRemoteUserLeaveRoom(string userId, int reason)
        {
            Console.WriteLine($"onRemoteUserLeaveRoom----userId:{userId}----reason:{reason}");
            OnUserExitAction?.Invoke(userId, reason);
        }

        // 首帧本地音频数据已经被送出
        public void onSendFirstLocalAudioFrame()
        {
            Console.WriteLine("首帧本地音频数据已经被送出:---------------------------");
        }

        // 首帧本地视频数据已经被送出
        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {
            Console.WriteLine("首帧本地视频数据已经被送出:---------------------------");
        }

        /// 开始播放远程用户的首帧音频（本地静音并不会影响回调通知）
        public void onFirstAudioFrame(string userId)
        {
            Console.WriteLine("开始播放远程用户的首帧音频:---------------------------");
        }

        /// <summary>
        /// 开始渲染本地或远程用户的首帧画面（如果 userID == null，本地渲染时会触发此回调）
        /// </summary>
        /// <param name="userId">本地或远程用户 ID。</param>
        /// <param name="streamType">
        ///     视频流类型，即摄像头还是屏幕分享。
        ///     可取值 manageLiteAV.TXLiteAVSDKTypeDef.TRTCVideoStreamType 中的 TRTCVideoStreamTypeBig、TRTCVideoStreamTypeSub。
        /// </param>
        /// <param name="width">视频画面的宽度。</param>
        /// <param name="height">视频画面的高度。</param>
        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
            Console.WriteLine("开始渲染本地或远程用户的首帧画面----userId:" + userId);
        }

        /// <summary>
        /// 某远端用户是否存在可播放的音频数据
        /// </summary>
        /// <param name="userId">用户 ID。</param>
        /// <param name="available">音频是否可用。</param>
        public void onUserAudioAvailable(string userId, bool available)
        {
            Console.WriteLine("远端用户是否存在可播放的音频数据----userId:" + userId);
        }

        /// <summary>
        /// 已废弃，请使用 onUserAudioAvailable，onUserVideoAvailable，和 onUserSubStreamAvailable。
        /// </summary>
        /// <param name="userId">主播 ID。</param>
        public void onUserEnter(string userId)
        {
            Console.WriteLine("有主播加入当前房间----userId:" + userId);
        }

        /// <summary>
        /// 已废弃，请使用 onUserAudioAvailable，onUserVideoAvailable，和 onUserSubStreamAvailable。
        /// </summary>
        /// <param name="userId">主播 ID。</param>
        /// <param name="reason">
        ///     离开原因，
        ///     0：用户主动退出房间；1：用户超时退出；2：被踢出房间。
        /// </param>
        public void onUserExit(string userId, int reason)
        {
            Console.WriteLine("有用户（主播）离开当前房间----userId:" + userId);
        }

        /// <summary>
        /// 某远端用户是否存在可播放的辅路画面（一般用于屏幕分享）
        /// </summary>
        /// <param name="userId">用户 ID。</param>
        /// <param name="available">辅路画面是否开启。</param>
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            Console.WriteLine("远端用户是否存在可播放的辅路画面（一般用于屏幕分享）----userId:" + userId);
        }

        /// <summary>
        /// 某远端用户是否存在可播放的主路画面（一般用于摄像头）
        /// </summary>
        /// <param name="userId">用户 ID。</param>
        /// <param name="available">主路画面是否开启。</param>
        public void onUserVideoAvailable(string userId, bool available)
        {
            Console.WriteLine("远端用户是否存在可播放的主路画面（一般用于摄像头）----userId:" + userId);
            // The availability handler runs before rendering starts or stops.
            OnUserVideoAvailableAction?.Invoke(userId, available);

            // Turning on the remote view also routes its frames as BGRA32 buffers to
            // onRenderVideoFrame.
            if (available)
            {
                //开启显示远端视频
                StartRemoteView(userId);
            }
            else
            {
                //结束显示远端视频。
                StopRemoteView(userId);
            }
        }

        #region 其他不用回调

        //废弃不使用
        public void onStartPublishing(int errCode, string errMsg)
        {
        }

        public void onStopPublishing(int errCode, string errMsg)
        {
        }

        public void onStartPublishCDNStream(int errCode, string errMsg)
        {
        }

        public void onStopPublishCDNStream(int errCode, string errMsg)
        {
        }

        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {
        }

        public void onAudioEffectFinished(int effectId, int code)
        {
        }

        public void onScreenCaptureCovered()
        {
        }

        public void onScreenCaptureStarted()
        {
            //屏幕分享开始的事件回调
        }

        public void onScreenCapturePaused(int reason)
        {
            //屏幕分享暂停的事件回调
        }

        public void onScreenCaptureResumed(int reason)
        {
        }

        public void onScreenCaptureStoped(int reason)
        {
        }

        public void onPlayBGMBegin(TXLiteAVError errCode)
        {
            //背景音乐播放相关功能
        }

        public void onPlayBGMComplete(TXLiteAVError errCode)
        {
            //完成背景音乐播放的回调
        }

        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {
            //背景音乐播放过程中发生进度变化时触发的回调
        }

        #endregion 其他不用回调

        /// <summary>
        /// SDK 跟服务器的连接断开
        /// </summary>
        public void onConnectionLost()
        {
            OnConnectionLostAction?.Invoke();
        }

        /// <summary>
        /// SDK 跟服务器连通。
        /// </summary>
        public void onConnectionRecovery()
        {
            OnConnectionRecoveryAction?.Invoke();
        }

        /// <summary>
        /// SDK 正在尝试重新连接服务器
        /// </summary>
        public void onTryToReconnect()
        {
        }

        #region 暂时不用接口

        //在还在进行上行测速时接收到速度统计信息
        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
        }

        #endregion 暂时不用接口

        //摄像头准备就绪的回调
        public void onCameraDidReady()
        {
            Console.WriteLine("摄像头准备就绪......................");
        }

        //麦克风准备就绪的回调
        public void onMicDidReady()
        {
            // Logs the current speaker volume when the mic becomes ready.
            Console.WriteLine($"speakerVolume : {mTRTCCloud.getCurrentSpeakerVolume()}");
            Console.WriteLine("麦克风准备就绪......................");
        }

        //远端用户说话音量大小的回调
        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
            Console.WriteLine($"onUserVoiceVolume:{JsonConvert.SerializeObject(userVolumes)}:userVolumesCount:{userVolumesCount}:totalVolume:{totalVolume}");
        }

        //＞ 音频设备包含两种类型：麦克风和扬声器，并且分为如下多个状态：
        //＞ -（1）播放设备添加 - TRTCAudioDeviceStateAdd
        //＞ -（2）播放设备移除 - TRTCAudioDeviceStateRemove
        //＞ -（3）用户选择了某设备进行播放 - TRTCAudioDeviceStateActive
        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            Console.WriteLine($"本地设备通断回调......deviceId:{deviceId}....TRTCDeviceState:{state}...........TRTCDeviceType:{type}");
        }

        /// <summary>
        /// 麦克风测试音量回调
        /// 您可以通过如下回调接口，在麦克风测试过程中
        /// 实时获取测试音量的大小，在客户端上对其可视化
        /// 以此判断麦克风是否能正常采到声音
        /// (1) 该接口会播放麦克风采集的声音，主播用户请慎用，以免造成回声干扰
        /// </summary>
        /// <param name="volume"></param>
        public virtual void onTestMicVolume(uint volume)
        {
            Console.WriteLine($"麦克风测试音量回调......................volume{volume}");
        }

        public virtual void onTestSpeakerVolume(uint volume)
        {
            Console.WriteLine($"扬声器测试音量回调......................volume{volume}");
        }

        #region 其他无用回调

        /// <summary>
        /// 接受自定义命令消息回调
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="cmdID"></param>
        /// <param name="seq"></param>
        /// <param name="msg"></param>
        /// <param name="msgSize"></param>
        public void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize)
        {
        }

        /// <summary>
        /// 丢失自定义命令消息回调
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="cmdId">消息 ID</param>
        /// <param name="errCode">错误码</param>
        /// <param name="missed"></param>
        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {
        }

        public void onRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {
        }

        #endregion 其他无用回调

        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            Console.WriteLine($"errCode : {errCode}, errMsg : {errMsg}, arg = {arg}");
        }

        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {
            Console.WriteLine($"warningCode : {warningCode}, warningMsg : {warningMsg}, arg = {arg}");
        }

        //网络质量
        public virtual async void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality,
            uint remoteQualityCount)
        {
            // Runs on a thread-pool thread, so OnNetworkQualityCallAction is never called on the
            // SDK callback thread and a UI handler must marshal itself.
            await Task.Run(() =>
            {
                // Quality is reduced to three levels: 0 for down, bad or very bad, 1 for poor, and
                // 2 for good or excellent; other values raise no call.
                switch (localQuality.quality)
                {
                    case TRTCQuality.TRTCQuality_Down:
                    case TRTCQuality.TRTCQuality_Bad:
                    case TRTCQuality.TRTCQuality_Vbad:
                        OnNetworkQualityCallAction?.Invoke(0);
                        break;
                    case TRTCQuality.TRTCQuality_Poor:
                        OnNetworkQualityCallAction?.Invoke(1);
                        break;
                    case TRTCQuality.TRTCQuality_Good:
                    case TRTCQuality.TRTCQuality_Excellent:
                        OnNetworkQualityCallAction?.Invoke(2);
                        break;
                    default:
                        break;
                }
            }).ConfigureAwait(false);
        }

        //统计回调
        public void onStatistics(TRTCStatistics statis)
        {
        }

        // 渲染
        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            OnRenderVideoFrameAction?.Invoke(userId, streamType, frame);
        }

        #region 音频视频显示和关闭

        /// <summary>
        /// 静音或取消静音本地音频
        /// </summary>
        /// <param name="mute"></param>
        public void MuteLocalAudio(bool mute)
        {
            Console.WriteLine("MuteLocalAudio:---------------------------");
            mTRTCCloud?.muteLocalAudio(mute);
        }

        // 暂停/恢复推送本地视频
        public void MuteLocalVideo(bool showVideo)
        {
            Console.WriteLine("MuteLocalVideo:---------------------------");
            // The parameter is passed straight through as the mute flag, so true stops pushing
            // video.
            mTRTCCloud?.muteLocalVideo(showVideo);
        }

        // 启动 SDK 音频采集和上行
        public void StartLocalAudio()
        {
            Console.WriteLine("StartLocalAudio:---------------------------");
            mTRTCCloud?.startLocalAudio();
        }

        // 关闭音频
        public void StopLocalAudio()
        {
            Console.WriteLine("StopLocalAudio:---------------------------");
            mTRTCCloud?.stopLocalAudio();
        }

        // 关闭视频
        public void StopAllRemoteView()
        {
            Console.WriteLine("StopAllRemoteView:---------------------------");
            mTRTCCloud?.stopAllRemoteView();
        }

        // 关闭视频
        public void StopRemoteView(string userId)
        {
            Console.WriteLine("StopLocalPreview:---------------------------" + userId);
            mTRTCCloud?.stopRemoteView(userId);
            // Clears the render callback so frames from a stopped user no longer reach this
            // object.
            mTRTCCloud?.setRemoteVideoRenderCallback(userId, TRTCVideoPixelFormat.TRTCVideoPixelFormat_Unknown,
                TRTCVideoBufferType.TRTCVideoBufferType_Unknown, null);
        }

        // 打开视频
        public void StartRemoteView(string userId)
        {
            Console.WriteLine("StartRemoteView:---------------------------" + userId);

            //设置远端用户视频渲染参数
            mTRTCCloud?.startRemoteView(userId, IntPtr.Zero);
            //设置远端用户视频画面自定义渲染回调
            mTRTCCloud?.setRemoteVideoRenderCallback(userId,
                TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32,
                TRTCVideoBufferType.TRTCVideoBufferType_Buffer, this);
        }

        // 关闭本地预览
        public void StopLocalPreview()
        {
            Console.WriteLine("StopLocalPreview:---------------------------");
            mTRTCCloud?.stopLocalPreview();
            //设置自定义视频渲染回调
            mTRTCCloud?.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_Unknown,
                TRTCVideoBufferType.TRTCVideoBufferType_Unknown, null);

            // Keeps the camera muted after preview stops, since onEnterRoom unmuted it in video
            // scenes.
            MuteLocalVideo(true);
        }

        // 启动本地摄像头预览
        public void StartLocalPreview()
        {
            //打开本地摄像头
            MuteLocalVideo(false);
            //设置本地视频的渲染参数
            mTRTCCloud?.startLocalPreview(IntPtr.Zero);
            //设置自定义视频渲染回调
            mTRTCCloud?.setLocalVideoRenderCallback(TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32,
                TRTCVideoBufferType.TRTCVideoBufferType_Buffer, this);
        }

        #endregion 音频视频显示和关闭

        #region IDisposable Support

        /// <summary>
        /// Releases only the per-room parameters; the SDK instance and callback registration stay,
        /// so the object can enter a room again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UserId = null;
                _trtcParams = null;
                encParams = null;
                qosParams = null;

                GC.Collect();
            }
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

        /// <summary>
        /// Order matters: parameters are cleared and the callback removed before the shared
        /// instance is destroyed.
        /// </summary>
        public void Destroy()
        {
            Dispose();
            mTRTCCloud.removeCallback(this);
            //必须调用destroyTRTCShareInstance方法
            ITRTCCloud.destroyTRTCShareInstance();
        }
    }
}
