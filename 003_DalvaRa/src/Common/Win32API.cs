/*
 * Declares the kernel32 DefineDosDevice call and its flag bits, which callers combine with bitwise
 * OR to define or remove MS-DOS device names.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvaRa.Common
{

    public static class Win32API
    {
        [Flags]
        public enum DDD_Flags : uint
        {
            DDD_RAW_TARGET_PATH = 0x00000001,
            DDD_REMOVE_DEFINITION = 0x00000002,
            DDD_EXACT_MATCH_ON_REMOVE = 0x00000004,
            DDD_NO_BROADCAST_SYSTEM = 0x00000008
        }

        /// <summary>
        /// On a false return, the Win32 error code can be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool DefineDosDevice(DDD_Flags flags, string devicename, string targetpath);
    }
}
