using System;
using System.Runtime.InteropServices;

namespace DalvaRa.Common
{
    /// <summary>
    /// Win32 interop used to ask another running instance to bring its window forward.
    /// </summary>
    class NativeMethods
    {
        // Import PostMessage from User32.dll.
        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam,
            IntPtr lparam);

        // Unique ID for the other application's window
        // only needed if accessing its window.
        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);

        // Message understood by the other application.
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");

        // Broadcast the Message (have to use the unique id for
        // our application).
        // An application can instead use FindWindow to get at another
        // application's Window.
        public const int HWND_BROADCAST = 0xffff;
    }
}
