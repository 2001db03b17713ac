using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GameBox.Utils
{
    /// <summary>
    /// A global (low-level) keyboard hook: raises KeyDownEvent for every key pressed anywhere,
    /// while the thread that called Start pumps messages.
    /// </summary>
    class KeyboardHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        public event KeyEventHandler KeyDownEvent;

        private IntPtr hookId = IntPtr.Zero;

        /// <summary>Kept in a field so that the collector leaves the callback alive.</summary>
        private HookProc hookProc;

        public void Start()
        {
            // The hook is a Windows call.
            if (hookId != IntPtr.Zero || Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            hookProc = hookCallback;
            using (Process process = Process.GetCurrentProcess())
            using (ProcessModule module = process.MainModule)
            {
                hookId = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, GetModuleHandle(module.ModuleName), 0);
            }
        }

        private IntPtr hookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && ((int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN))
            {
                KeyDownEvent?.Invoke(this, new KeyEventArgs((Keys)Marshal.ReadInt32(lParam)));
            }
            return CallNextHookEx(hookId, nCode, wParam, lParam);
        }
    }
}
