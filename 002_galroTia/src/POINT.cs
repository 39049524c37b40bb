/*
 * Mirrors the Win32 POINT layout field for field, and converts explicitly to a
 * System.Drawing.Point with the same two coordinates.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace galroTia
{
    /// <summary>
    /// Win32 POINT, for GetCursorPos.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public static explicit operator Point(POINT pt)
        {
            return new Point(pt.X, pt.Y);
        }
    }
}
