using System;
using System.Collections.Generic;
using System.IO;
using ImSDK;

namespace TIM
{
    /// <summary>
    /// IM SDK 的封装（进程内单例）：初始化、登录、资料、会话、关系链和消息；
    /// SDK 回调的 JSON 转成模型后交给设置的各个 ITIM* 回调（在 SDK 的回调线程上）。
    /// </summary>
    public class TImSdkService
    {
        /// <summary>
        /// 随库发布的 SDK 配置文件（在程序目录下）
        /// </summary>
        public const string ConfigFileName = "TimSdkConfig.json";

        /// <summary>
        /// Lazy's default mode creates the instance once, even when first reached from several
        /// threads.
        /// </summary>
        private static readonly Lazy<TImSdkService> instance = new Lazy<TImSdkService>(() => new TImSdkService());

        public static TImSdkService GetInstance => instance.Value;

        private TImSdkService()
        {
        }

        /// <summary>
        /// Callback properties may stay null; events that arrive then are dropped by the ?. calls,
        /// not queued.
        /// </summary>
        public ITIMLoginCallabck tIMLoginCallabck { get; set; }

        public ITIMKickedOfflineCallabck tIMKickedOfflineCallabck { get; set; }

        public ITIMProfileCallback tIMProfileCallback { get; set; }

        public ITIMRelationShipCallabck tIMRelationShipCallabck { get; set; }

        public ITIMsgCallback tIMsgCallback { get; set; }

        public ITIMConvCallback tIMConvCallback { get; set; }

        public ITIMGroupCallback tIMGroupCallback { get; set; }

        /// <summary>
        /// 读配置文件初始化 SDK 并注册新消息、会话、被踢下线和签名过期事件；配置文件缺失或无效时返回 TIM_ERR_CONFIG
        /// </summary>
        public TIMResult InitTImSdk(int sdkAppId)
        {
            // Config is checked before Init, so a missing or invalid file leaves the SDK
            // uninitialized.
            var setting = Tools.GetConfigSetting<ConfigSetting>(Path.Combine(AppContext.BaseDirectory, ConfigFileName));
            if (setting?.sdkConfig == null || setting.tIMSetConfig == null)
            {
                return Result((int)TIMErrorCode.TIM_ERR_CONFIG);
            }

            int code = ImSdkApi.Init((ulong)sdkAppId, setting.sdkConfig.ToJsonString());
            if (code != (int)TIMErrorCode.TIM_SUCC)
            {
                return Result(code);
            }

            // Handlers are registered only after Init succeeds; on failure none are set and Init's
            // code is returned.
            ImSdkApi.SetNewMessageCallback(json => tIMsgCallback?.OnTIMRecvNewMsg(json.StringToObject<List<Message>>()));
            ImSdkApi.SetConvEventCallback((convEvent, json) =>
                tIMConvCallback?.OnNewConvNotify((TIMConvEvent)convEvent, json.StringToObject<List<ConvInfo>>()));
            ImSdkApi.SetKickedOfflineCallback(() => tIMKickedOfflineCallabck?.OnTIMKickedOfflineNotifyEvent());
            ImSdkApi.SetUserSigExpiredCallback(() => tIMLoginCallabck?.OnTIMUserSigExpiredCallback());
            // Init has succeeded by this point, so the returned code reflects SetConfig alone.
            return Result(ImSdkApi.SetConfig(setting.tIMSetConfig.ToJsonString(), null));
        }

        public void UnInitTImSdk()
        {
            ImSdkApi.Uninit();
        }

        public string GetTIMGetSDKVersion()
        {
            return ImSdkApi.GetVersion();
        }

        /// <summary>
        /// 登录，结果回调 OnTIMLoginCallback
        /// </summary>
        public TIMResult Login(string identifier, string userSig)
        {
            // The SDK code is cast to uint for the callback, so negative codes arrive as large
            // values; json is ignored.
            return Result(ImSdkApi.Login(identifier, userSig,
                (code, desc, json) => tIMLoginCallabck?.OnTIMLoginCallback((uint)code, desc)));
        }

        public TIMResult TIMLogout()
        {
            return Result(ImSdkApi.Logout(null));
        }

        /// <summary>
        /// 获取用户资料，module 原样交回 GetUserProfileList，调用方据此区分请求
        /// </summary>
        public TIMResult TIMProfileGetUserProfileList(string[] identifiers, bool forceUpdate, int module)
        {
            // Anonymous property names become the SDK request keys.
            var param = new { Identifier_Array = identifiers, Force_Update = forceUpdate };
            return Result(ImSdkApi.GetUserProfiles(param.ToJsonString(), (code, desc, json) =>
            {
                // A non-zero code reaches no callback; the caller only sees the immediate code of
                // the request.
                if (code == 0) tIMProfileCallback?.GetUserProfileList(json.StringToObject<List<UserProfile>>(), module);
            }));
        }

        /// <summary>
        /// 本地会话列表，以会话新增事件交给 OnNewConvNotify
        /// </summary>
        public TIMResult TIMConvGetLocalConvList()
        {
            return Result(ImSdkApi.GetConvList((code, desc, json) =>
            {
                // Reuses the conversation event handler, so the local list arrives as a batch of
                // added conversations.
                if (code == 0) tIMConvCallback?.OnNewConvNotify(TIMConvEvent.kTIMConvEvent_Add, json.StringToObject<List<ConvInfo>>());
            }));
        }

        public TIMResult TIMFriendshipGetFriendProfileList()
        {
            return Result(ImSdkApi.GetFriendList((code, desc, json) =>
            {
                if (code == 0) tIMRelationShipCallabck?.OnTIMFriendshipGetFriendProfileList(json.StringToObject<List<FriendProfile>>());
            }));
        }

        public TIMResult TIMFriendshipGetPendencyList(ulong startSeq, TIMFriendPendencyType type)
        {
            // Cast to int so the enum is sent as a number.
            var param = new { Start_Seq = startSeq, Pendency_Type = (int)type };
            return Result(ImSdkApi.GetPendencyList(param.ToJsonString(), (code, desc, json) =>
            {
                if (code == 0) tIMRelationShipCallabck?.OnTIMFriendshipGetPendencyList(json.StringToObject<PendencyPage>());
            }));
        }

        public TIMResult TIMFriendshipAddFriend(FriendshipAddFriendParam param)
        {
            // No callback is passed, so only the immediate code reports the outcome.
            return Result(ImSdkApi.AddFriend(param.ToJsonString(), null));
        }

        public TIMResult TIMMsgReportReaded(string convId, TIMConvType convType, string messageJson)
        {
            return Result(ImSdkApi.ReportRead(convId, (int)convType, messageJson, null));
        }

        /// <summary>
        /// 给 userId 发单聊自定义消息，数据为会诊信令的 JSON
        /// </summary>
        public TIMResult TIMMsgSendConsultationMsg(string userId, CustomConsultationInfo info)
        {
            // info is serialized to a string inside the element, so the message JSON carries it as
            // a string, not an object.
            var message = new Message
            {
                Message_Elem_Array = new List<Elem>
                {
                    new CustomElem { Elem_Type = TIMElemType.kTIMElem_Custom, Custom_Elem_Data = info.ToJsonString() }
                }
            };
            // The conversation id is userId and the type is always C2C; no callback, so only the
            // immediate code is known.
            return Result(ImSdkApi.SendMessage(userId, (int)TIMConvType.kTIMConv_C2C, message.ToJsonString(), null));
        }

        private static TIMResult Result(int code)
        {
            return new TIMResult { Code = code };
        }
    }
}
