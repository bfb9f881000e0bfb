namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// 版本（配置项 Revision）
    /// </summary>
    public enum RevisionEnum
    {
        Yidu,
        Henan
    }

    /// <summary>
    /// 来电未接通的原因
    /// </summary>
    public enum CallNotConnectedType
    {
        None,
        Accepted,
        Rejected,
        Missed,
        Busy
    }

    /// <summary>
    /// 远程协助状态：挂断、申请中、控制中
    /// </summary>
    public enum RCStatus
    {
        Hang,
        Apply,
        Control
    }
}
