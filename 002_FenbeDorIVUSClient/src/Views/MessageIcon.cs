namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// 提示图标
    /// </summary>
    public enum MessageIcon
    {
        /// <summary>
        /// None is 0, the default for an unset value.
        /// </summary>
        None,
        Success,
        Error,
        Wait,
        Warn
    }
}
