namespace TIM
{
    //日志级别
    public enum TIMLogLevel
    {
        /// <summary>
        /// Explicit values are what the SDK receives, so changing a number changes its meaning.
        /// </summary>
        kTIMLog_Off = 0,
        kTIMLog_Debug = 1,
        kTIMLog_Info = 2,
        kTIMLog_Warn = 3,
        kTIMLog_Error = 4,
    }

    //关系链变更类型
    public enum TIMFriendChangeType
    {
        TIMFriendChangeAdd = 0,
        TIMFriendChangeDel = 1,
        TIMFriendPendencyAdd = 2,
        TIMFriendChangeFriendProfileUpdate = 3,
    }

    //好友类型：双向
    public enum TIMFriendType
    {
        FriendTypeBoth = 0,
    }

    //好友申请类型：别人加我
    public enum TIMFriendPendencyType
    {
        /// <summary>
        /// Cast to int for the Pendency_Type request key.
        /// </summary>
        TIM_PENDENCY_TYPE_COME_IN = 0,
    }

    //错误码：0 成功，其它为 SDK 返回的错误
    public enum TIMErrorCode
    {
        TIM_SUCC = 0,
        //配置文件缺失或无效
        TIM_ERR_CONFIG = -1,
    }
}
