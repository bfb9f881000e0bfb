namespace TIM
{
    /// <summary>
    /// SDK 接口的返回码（0 成功）
    /// </summary>
    public class TIMResult
    {
        public int Code { get; set; }
    }
}
