namespace FenbeDorSignalr
{
    /// <summary>
    /// 集线器返回的结果：Code 为 0 表示成功
    /// </summary>
    public class DORESULT
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
