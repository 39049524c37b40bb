/*
 * P/Invoke declarations for window styles, rectangles, device contexts and header items.
 * SendMessage is overloaded to take a plain integer, an HDITEM or a RECT as its last argument.
 * Both structs use sequential layout, so their fields map in order onto the native structures they
 * are passed as.
 */
using System;
using System.Runtime.InteropServices;

namespace ListViewEmbeddedControls
{
    /// <summary>
    /// user32 declarations used by ListViewRebuild.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// These are style bits: test them against the value GetWindowLong returns for GWL_STYLE to
        /// tell whether the horizontal or vertical scroll bar is shown.
        /// </summary>
        public const int WS_HSCROLL = 0x00100000;
        public const int WS_VSCROLL = 0x00200000;
        /// <summary>
        /// A negative index selects the window's style word rather than a byte offset into extra
        /// window memory.
        /// </summary>
        public const int GWL_STYLE = -16;

        /// <summary>
        /// Edges are in pixels, so width is Right - Left and height is Bottom - Top.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// The field order and types must match the native header item exactly, because it is
        /// passed by ref to SendMessage. The mask field says which fields the call reads or fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HDITEM
        {
            public int mask;
            public int cxy;
            public IntPtr pszText;
            public IntPtr hbm;
            public int cchTextMax;
            public int fmt;
            public IntPtr lParam;
            public int iImage;
            public int iOrder;
            public uint type;
            public IntPtr pvFilter;
            public uint state;
        }

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Passing by ref lets the header control fill the struct in place.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref HDITEM lParam);

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern bool AdjustWindowRectEx(ref RECT lpRect, int dwStyle, bool bMenu, int dwExStyle);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool OffsetRect(ref RECT lpRect, int dx, int dy);

        /// <summary>
        /// GetDC covers the client area and GetWindowDC the whole window, including scroll bars and
        /// borders. Each handle must be released with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
    }
}
