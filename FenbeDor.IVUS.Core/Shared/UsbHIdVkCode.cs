namespace FenbeDor.Shared
{
    /// <summary>
    /// WPF 按键名到 USB HID 键码的对照（同值的别名都列出，Key.ToString() 取其一）
    /// </summary>
    public static class UsbHIdVkCode
    {
        /// <summary>修饰键 -> HID 修饰键位</summary>
        public static Dictionary<string, byte> SysVkKeys { get; } = new()
        {
            ["LeftCtrl"] = 0x01, ["LeftShift"] = 0x02, ["LeftAlt"] = 0x04, ["LWin"] = 0x08,
            ["RightCtrl"] = 0x10, ["RightShift"] = 0x20, ["RightAlt"] = 0x40, ["RWin"] = 0x80,
        };

        /// <summary>其他按键 -> HID 键码（Keyboard 页）</summary>
        public static Dictionary<string, byte> VkKeys { get; } = BuildVkKeys();

        private static Dictionary<string, byte> BuildVkKeys()
        {
            // Lookups are case-sensitive and must match Key.ToString() exactly.
            var keys = new Dictionary<string, byte>
            {
                ["D0"] = 0x27, ["NumPad0"] = 0x62,
                ["Return"] = 0x28, ["Enter"] = 0x28, ["Escape"] = 0x29, ["Back"] = 0x2A, ["Tab"] = 0x2B, ["Space"] = 0x2C,
                ["OemMinus"] = 0x2D, ["OemPlus"] = 0x2E, ["OemOpenBrackets"] = 0x2F, ["Oem4"] = 0x2F,
                ["OemCloseBrackets"] = 0x30, ["Oem6"] = 0x30, ["OemPipe"] = 0x31, ["Oem5"] = 0x31,
                ["OemSemicolon"] = 0x33, ["Oem1"] = 0x33, ["OemQuotes"] = 0x34, ["Oem7"] = 0x34,
                ["OemTilde"] = 0x35, ["Oem3"] = 0x35, ["OemComma"] = 0x36, ["OemPeriod"] = 0x37,
                ["OemQuestion"] = 0x38, ["Oem2"] = 0x38, ["CapsLock"] = 0x39, ["Capital"] = 0x39,
                ["PrintScreen"] = 0x46, ["Snapshot"] = 0x46, ["Scroll"] = 0x47, ["Pause"] = 0x48,
                ["Insert"] = 0x49, ["Home"] = 0x4A, ["PageUp"] = 0x4B, ["Prior"] = 0x4B, ["Delete"] = 0x4C,
                ["End"] = 0x4D, ["PageDown"] = 0x4E, ["Next"] = 0x4E,
                ["Right"] = 0x4F, ["Left"] = 0x50, ["Down"] = 0x51, ["Up"] = 0x52,
                ["NumLock"] = 0x53, ["Divide"] = 0x54, ["Multiply"] = 0x55, ["Subtract"] = 0x56, ["Add"] = 0x57,
                ["Decimal"] = 0x63, ["OemBackslash"] = 0x64, ["Oem102"] = 0x64, ["Apps"] = 0x65,
            };
            // "A" maps to 0x04 through "Z" at 0x1D, so "C" gives 0x06.
            for (var i = 0; i < 26; i++)
                keys[((char)('A' + i)).ToString()] = (byte)(0x04 + i);
            // D0 and NumPad0 are listed in the initializer because their codes come after 9, not
            // before 1.
            for (var i = 1; i <= 9; i++)
            {
                // D1 maps to 0x1E and D9 to 0x26. NumPad1 maps to 0x59 and NumPad9 to 0x61.
                keys["D" + i] = (byte)(0x1D + i);
                keys["NumPad" + i] = (byte)(0x58 + i);
            }
            // The codes are not contiguous. F1 gives 0x3A and F12 gives 0x45, while F13 jumps to
            // 0x68 and F24 gives 0x73.
            for (var i = 1; i <= 24; i++)
                keys["F" + i] = (byte)(i <= 12 ? 0x39 + i : 0x5B + i);
            return keys;
        }
    }
}
