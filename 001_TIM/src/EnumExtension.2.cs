namespace TIM
{
    //用户通话状态
    public enum CallStatus
    {
        //系统错误
        [System.ComponentModel.Description("系统错误")]
        ERROR = -1,

        //未知信令
        [System.ComponentModel.Description("未知信令")]
        UNKNOWN = 0,

        //正在呼叫(收到播放铃声)
        [System.ComponentModel.Description("正在呼叫")]
        DIALING = 1,


        // 取消
        [System.ComponentModel.Description("取消")]
        CANCEL = 2,


        //拒接电话
        [System.ComponentModel.Description("拒接电话")]
        REJECT = 3,


        //无人接听
        [System.ComponentModel.Description("无人接听")]
        SPONSOR_TIMEOUT = 4,


        // 挂断 : 双方都可以挂断
        [System.ComponentModel.Description("挂断")]
        HANGUP = 5,


        //电话占线
        [System.ComponentModel.Description("电话占线")]
        LINE_BUSY = 6,

        // 接通中
        [System.ComponentModel.Description("接通中")]
        CONNECTED = 7,

        //信号切换
        [System.ComponentModel.Description("信号切换")]
        CHANGE = 8,

    }


    //1-语音 2-视频
    public enum CallType
    {
        /// <summary>
        /// The values 1 and 2 match the "1-语音 2-视频" numbering; 0 is the unset value.
        /// </summary>
        [System.ComponentModel.Description("未知")]
        UNKNOWN = 0,
        [System.ComponentModel.Description("语音")]
        AudioCall = 1,
        [System.ComponentModel.Description("视频")]
        VideoCall = 2,
    }




    /// <summary>
    /// 群成员操作结果类型。
    /// </summary>
    internal enum HandleGroupMemberResult
    {
        //失败
        [System.ComponentModel.Description("失败")]
        kTIMGroupMember_HandledErr = 0,
        //成功
        [System.ComponentModel.Description("成功")]
        kTIMGroupMember_HandledSuc = 1,
        //已是群成员
        [System.ComponentModel.Description("已是群成员")]
        kTIMGroupMember_Included = 2,
        //已发送邀请
        [System.ComponentModel.Description("已发送邀请")]
        kTIMGroupMember_Invited = 3,
    }

    //type of offlinePush。
    public enum TIMAndroidOfflinePushNotifyMode
    {
        //Normal offlinePush。
        kTIMAndroidOfflinePushNotifyMode_Normal = 0,
        //Custom  offlinePush。
        kTIMAndroidOfflinePushNotifyMode_Custom = 1,
    }


    /// <summary>
    /// //存储编号和消息的id的结构体
    /// </summary>
    public struct MsgDownloadStruct
    {
        //消息id
        public long MessageId;

        //编号或者群号
        public string ConvId;
    }
}
