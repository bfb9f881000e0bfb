using System.Runtime.InteropServices;

namespace FenbeDor.IVUS.NativeLib.Hook
{
    /// <summary>
    /// 全局低级鼠标钩子：移动时触发 OnMouseMove(x, y)（屏幕像素），其他鼠标消息触发 OnMouseEvent(消息号)；
    /// 处理函数返回 true 则拦下该消息
    /// </summary>
    public class MouseHook
    {
        private const int WM_MOUSEMOVE = 0x0200;

        public delegate bool OnMouseMoveEventHandler(int x, int y);
        public delegate bool OnMouseEventHandler(int mouseEvent);

        public event OnMouseMoveEventHandler OnMouseMove;
        public event OnMouseEventHandler OnMouseEvent;

        private readonly HookNative.HookProc _proc;
        private IntPtr _hook;

        public MouseHook()
        {
            _proc = HookCallback;
        }

        /// <summary>
        /// 安装钩子（须在有消息循环的线程上）；已安装时直接返回 true
        /// </summary>
        public bool Install()
        {
            if (_hook == IntPtr.Zero)
                _hook = HookNative.SetWindowsHookEx(HookNative.WH_MOUSE_LL, _proc, HookNative.GetModuleHandle(null), 0);
            return _hook != IntPtr.Zero;
        }

        public bool Uninstall()
        {
            if (_hook == IntPtr.Zero)
                return true;
            var ok = HookNative.UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
            return ok;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var message = (int)wParam;
                // MSLLHOOKSTRUCT 以屏幕坐标 POINT { x, y } 开头
                var handled = message == WM_MOUSEMOVE
                    ? OnMouseMove?.Invoke(Marshal.ReadInt32(lParam), Marshal.ReadInt32(lParam, 4)) == true
                    : OnMouseEvent?.Invoke(message) == true;
                if (handled)
                    return 1;
            }
            return HookNative.CallNextHookEx(_hook, nCode, wParam, lParam);
        }
    }
}
