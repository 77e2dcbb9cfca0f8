/*
 * Raw user32 declarations with no state or logic of their own: the Unicode entry points are bound
 * where a string is passed, and Boolean results are marshalled as the four-byte Win32 BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace DynamicWallpaper.tools
{
    /// <summary>
    /// The user32.dll calls that put the wallpaper window behind the desktop icons and restore
    /// the system wallpaper.
    /// </summary>
    static class W32
    {
        /// <summary>
        /// Only the zero value is declared, which means no flags, so the call blocks normally until
        /// the reply or the timeout.
        /// </summary>
        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
        }

        /// <summary>
        /// Returning true goes on to the next top-level window; returning false stops EnumWindows
        /// early.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string windowName);

        /// <summary>
        /// The title is declared as a pointer, so IntPtr.Zero can be passed to match a window of
        /// any title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, IntPtr windowTitle);

        /// <summary>
        /// The timeout is in milliseconds; a zero return means the call failed or timed out, and
        /// result then holds nothing useful.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags flags, uint timeout, out IntPtr result);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Returns the previous parent, or IntPtr.Zero on failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(IntPtr child, IntPtr newParent);

        /// <summary>
        /// vparam is marshalled as a UTF-16 string pointer, so this declaration fits only actions
        /// whose parameter is a string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SystemParametersInfo(uint action, uint param, string vparam, uint winIni);
    }
}
