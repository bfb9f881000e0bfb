namespace FenbeDor.Shared
{
    /// <summary>
    /// HID 绝对坐标鼠标报告：按键、X 低/高字节、Y 低/高字节、滚轮
    /// </summary>
    public class AbsMouseCommandPack
    {
        /// <summary>鼠标指令的首字节</summary>
        public const byte CommandType = 2;

        public byte MouseClick { get; set; }
        /// <summary>
        /// Each coordinate is split with the low byte first. For example, X = 1000 gives AbsLowX
        /// 0xE8 and AbsHeightX 0x03.
        /// </summary>
        public byte AbsLowX { get; set; }
        public byte AbsHeightX { get; set; }
        public byte AbsLowY { get; set; }
        public byte AbsHeightY { get; set; }
        public byte? Wheel { get; set; }

        public byte[] ToCommand()
        {
            // Always 7 bytes, and a null Wheel is sent as 0.
            return new[] { CommandType, MouseClick, AbsLowX, AbsHeightX, AbsLowY, AbsHeightY, Wheel ?? 0 };
        }
    }
}
