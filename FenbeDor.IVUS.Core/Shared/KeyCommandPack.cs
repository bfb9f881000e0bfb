namespace FenbeDor.Shared
{
    /// <summary>
    /// HID 键盘报告：修饰键字节、保留字节、最多六个按键码
    /// </summary>
    public class KeyCommandPack
    {
        /// <summary>键盘指令的首字节</summary>
        public const byte CommandType = 1;

        private readonly byte[] _keys = new byte[6];
        private int _count;

        /// <summary>修饰键位（Ctrl/Shift/Alt/Win）</summary>
        public byte SysKey { get; set; }

        /// <summary>
        /// 加一个按键码；已满六个时忽略
        /// </summary>
        public void AddKey(byte key)
        {
            // Duplicates are not checked, so the same key added twice takes two slots.
            if (_count < _keys.Length)
                _keys[_count++] = key;
        }

        public byte[] ToCommand()
        {
            // Always 9 bytes, and unused key slots stay 0.
            return [CommandType, SysKey, 0, .. _keys];
        }

        /// <summary>
        /// 清空按键，返回全部松开的报告
        /// </summary>
        public byte[] Reset()
        {
            // The returned report is meant to be sent, so the device sees every key released.
            SysKey = 0;
            Array.Clear(_keys);
            _count = 0;
            return ToCommand();
        }
    }
}
