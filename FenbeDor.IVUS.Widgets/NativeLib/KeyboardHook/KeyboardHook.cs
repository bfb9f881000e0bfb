using System.Runtime.InteropServices;
using System.Windows.Input;

namespace FenbeDor.IVUS.NativeLib.KeyboardHook
{
    /// <summary>
    /// 全局低级键盘钩子：按下/抬起时以 WPF 的 Key 调用 OnKeyDownEvent/OnKeyUpEvent
    /// </summary>
    public class KeyboardHook
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        private readonly HookNative.HookProc _proc;
        private IntPtr _hook;

        public KeyboardHook()
        {
            _proc = HookCallback;
        }

        public Action<Key> OnKeyDownEvent { get; set; }
        public Action<Key> OnKeyUpEvent { get; set; }

        /// <summary>
        /// 安装钩子（须在有消息循环的线程上）；已安装时不重复安装
        /// </summary>
        public void SetHook()
        {
            if (_hook == IntPtr.Zero)
                _hook = HookNative.SetWindowsHookEx(HookNative.WH_KEYBOARD_LL, _proc, HookNative.GetModuleHandle(null), 0);
        }

        public void UnHook()
        {
            if (_hook == IntPtr.Zero)
                return;
            HookNative.UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                // KBDLLHOOKSTRUCT 以虚拟键码 vkCode 开头
                var key = KeyInterop.KeyFromVirtualKey(Marshal.ReadInt32(lParam));
                switch ((int)wParam)
                {
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                        OnKeyDownEvent?.Invoke(key);
                        break;
                    case WM_KEYUP:
                    case WM_SYSKEYUP:
                        OnKeyUpEvent?.Invoke(key);
                        break;
                }
            }
            return HookNative.CallNextHookEx(_hook, nCode, wParam, lParam);
        }
    }
}
