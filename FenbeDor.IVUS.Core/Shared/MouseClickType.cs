namespace FenbeDor.Shared
{
    /// <summary>
    /// 鼠标按键（HID 按键位）
    /// </summary>
    public enum MouseClickType : byte
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
