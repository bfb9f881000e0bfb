namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// MessageMediator 的消息类型
    /// </summary>
    public enum MessageEventType
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting a member renumbers the ones after
        /// it.
        /// </summary>
        AcceptConRequestEvent,
        CloseRemoteControlEvent,
        ConDialingRefuseEvent,
        ConDialingTimeoutEvent,
        ConDialoingLineBusyEvent,
        ConSignalChangeEvent,
        NewApplyDevice,
        OnUnkonwHangUpEvent,
        ShowFindPasswordViewModel,
        UpdateNickNameEvent
    }

    public enum EventBusType
    {
        GetMeetingProfile
    }

    /// <summary>
    /// 获取用户资料的模块号（回调时原样带回）
    /// </summary>
    public enum ModelEnum
    {
        /// <summary>
        /// Passed as module to TIMProfileGetUserProfileList and handed back unchanged to tell the
        /// replies apart.
        /// </summary>
        SELF = 1,
        FRIEND = 2,
        PROFILE = 3
    }

    public enum NotifyWindowType
    {
        Alert,
        Confirm
    }

    public enum NotifyWindowResult
    {
        // 默认值：未点按钮就关闭的对话框不算确定
        Cancel,
        OK
    }
}
