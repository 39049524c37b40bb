/*
 * Mirrors the native COPYDATASTRUCT field for field, so it can be marshalled with WM_COPYDATA
 * messages.
 */
using System;
using System.Runtime.InteropServices;

namespace galroTia.Common
{
    /// <summary>
    /// Win32 COPYDATASTRUCT, for WM_COPYDATA.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        /// <summary>
        /// Number of bytes in the buffer that lpData points to.
        /// </summary>
        public int cbData;
        public IntPtr lpData;
    }
}
