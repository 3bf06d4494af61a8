using System;
using System.Runtime.InteropServices;

namespace Selvania.Common.WinApi
{
    /// <summary>
    /// user32.dll
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// 取得创建窗口的线程 ID
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        /// <summary>
        /// 取得 GUI 线程的信息；调用前 lpgui.cbSize 须为结构大小
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetGUIThreadInfo(uint idThread, ref GUITHREADINFO lpgui);
    }
}
