using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace TIM
{
    // 群组信息回调
    public interface ITIMGroupCallback
    {

        // Tip：
        //  1：所有群均会拉取，拉取时包含所有群信息。
        //  2：拉取自己所在的群或者所有群列表，用户可以请求所有类型的群或者自己指定的群类型。
        //  3：SDK 内部不会进行群名称（群昵称）等进一步信息的请求。
        void OnTIMGroupGetGroupInfoList(List<GroupDetailInfo> groupDetailInfos);
    }


    // 资料信息回调
    public interface ITIMProfileCallback
    {

        /// <summary>
        ///  获取用户资料列表回调
        /// </summary>
        /// <param name="userProfiles"></param>
        /// <param name="module"></param>
        void GetUserProfileList(List<UserProfile> userProfiles, int module);
    }

    // 资料关系链回调
    public interface ITIMRelationShipCallabck
    {
        /// <summary>
        /// 获取好友信息回调
        /// </summary>
        /// <param name="friendProfiles"></param>
        void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles);

        // 加载更多好友请求回调
        void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage);
    }

    // 被踢下线回调
    public interface ITIMKickedOfflineCallabck
    {
        /// <summary>
        /// Raised when this login is forced offline.
        /// </summary>
        void OnTIMKickedOfflineNotifyEvent();
    }

    // 登录回调
    public interface ITIMLoginCallabck
    {

        /// <summary>
	    /// 登录回调
	    /// </summary>
	    /// <param name="code">状态码</param>
	    /// <param name="desc">状态描述</param>
        void OnTIMLoginCallback(UInt32 code, string desc);


        // 登录态过期的回调通知
        void OnTIMUserSigExpiredCallback();

    }

    // 新会话通知回调
    public interface ITIMConvCallback
    {

        /// <summary>
        /// 新会话通知回调(收到新消息时触发)
        /// </summary>
        /// <param name="tIMConvEvent"></param>
        /// <param name="list"></param>
        void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list);

        /// <summary>
        /// Called with the conversation that was created.
        /// </summary>
        void OnIMConvCreateCallBack(ConvInfo convInfo);
    }


    // 消息回调
    public interface ITIMsgCallback
    {
        /// <summary>
        /// 消息接收回调，收到新消息时自动回调
        /// </summary>
        /// <param name="messInfo">消息实体接口</param>
        void OnTIMRecvNewMsg(List<Message> messInfo);


        /// <summary>
        /// 获取会话对象关联的消息列表接口回调
        /// </summary>
        /// <param name="messInfo"></param>
        void OnTIMMsgGetMsgList(List<Message> messInfo);
    }

    /// <summary>
    /// Reports a finished download by conversation id and message id.
    /// </summary>
    public interface ITimDownLoadCallBack
    {
        /// <summary>
        /// 下载完成
        /// </summary>
        void DownloadComplate(String convId, long messgaeUniqueId);
    }

}
