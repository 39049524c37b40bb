/*
 * Exposes the user32 AnimateWindow call so that a form can be shown or hidden with a timed
 * animation.
 */
using System;
using System.Runtime.InteropServices;

namespace galroTia.Common
{
    /// <summary>
    /// 窗体动画显示
    /// </summary>
    public static class ShowFormAnimation
    {
        [DllImport("user32.dll")]
        public static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);
    }
}
