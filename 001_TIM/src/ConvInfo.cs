namespace TIM
{
    /// <summary>
    /// 会话
    /// </summary>
    public class ConvInfo
    {
        /// <summary>
        /// Names match the SDK JSON keys, so renaming one stops it being filled.
        /// </summary>
        public string Conv_Id { get; set; }
        public TIMConvType Conv_Type { get; set; }
    }

    //群组资料
    public class GroupDetailInfo
    {
    }
}
