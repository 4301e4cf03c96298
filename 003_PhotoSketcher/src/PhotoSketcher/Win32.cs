/*
 * Declares the user32 calls and the WM_COPYDATA data layout that Program uses to find the running
 * window by its title and send it a file name.
 */
using System;
using System.Runtime.InteropServices;

namespace PhotoSketcher
{
    /// <summary>
    /// The Windows calls that hand a file to the running instance.
    /// </summary>
    public static class Win32
    {
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Sequential layout keeps the native field order: tag, then byte count, then data pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// The struct is passed by reference as lParam. SendMessage returns only after the
        /// receiving window has handled the message, so the caller can free the data afterwards.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref CopyDataStruct lParam);
    }
}
