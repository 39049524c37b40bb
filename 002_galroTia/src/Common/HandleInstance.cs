/*
 * Declares user32 window functions for P/Invoke and collects top-level window handles whose class
 * name equals a resource string. GetWindows has the EnumWindowsProc shape: passed to EnumWindows,
 * it appends each matching handle to _WindowsList, which callers read after enumeration returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Resources;
using System.Globalization;
using System.Reflection;
using galroTia.Model;
using System.Threading;

namespace galroTia.Common
{

    /// <summary>
    /// pResource is loaded through GetCurrentCulture when the type is first used, and that call
    /// also sets the installed UI culture as CurrentCulture of whichever thread gets there first.
    /// </summary>
    public class HandleInstance
    {
        //定义委托Delegate
        public delegate bool EnumWindowsProc(IntPtr p_Handle, int p_Param);
        //建立一个静态变量来进行获取资源
        private static ResourceManager pResource = GetCurrentCulture();
        //激活并显示窗口
        public const int SW_HIDE = 0;
        /// <summary>
        /// nCmdShow values for ShowWindow and ShowWindowAsync; SW_RESTORE brings a minimized or
        /// maximized window back to normal size.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;

        /// <summary>
        /// ShowWindowAsync posts the command to the window's own thread and returns without
        /// waiting.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        /// <summary>
        /// IntPtr.Zero as both parent and child searches top-level windows, and a null class or
        /// name matches any.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childe, string strclass, string strname);

        /// <summary>
        /// This overload binds to the ANSI export, so lParam is marshalled as ANSI text.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(
            IntPtr hwnd,            // handle to destination window 
            int wMsg,          // message
            IntPtr wParam,              // first message parameter
            string lParam              // second message parameter
            );

        [DllImport("user32.dll")]
        public static extern int SendMessage(
            IntPtr hwnd,            // handle to destination window 
            int wMsg,           // message
            int wParam,            // first message parameter
            string lParam             // second message parameter
            );

        /// <summary>
        /// The structure is passed by reference, so the receiving window gets a pointer to it.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SendMessage(
            IntPtr hWnd,      // handle to destination window 
            int Msg,       // message
            int wParam,        // first message parameter
            ref COPYDATASTRUCT lParam  // second message parameter
            );

        [DllImport("user32.dll")]
        public static extern int EnumWindows(EnumWindowsProc ewp, int lParam);

        

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder ClassName, int nMaxCount);

        //建立一个变量来处理句柄
        public IList<IntPtr> _WindowsList = new List<IntPtr>();

        //建立一个静态方法，来获取资源文件。
        public static System.Resources.ResourceManager GetCurrentCulture()
        {
                //设置当前线程的区域性
                Thread.CurrentThread.CurrentCulture = new CultureInfo(CultureInfo.InstalledUICulture.Name);
                //加载当前区域性所对应的资源文件
                ResourceManager rm = new ResourceManager("galroTia.Resource", Assembly.GetExecutingAssembly());
                //返回读取到的资源
                return rm;
        }

        //建立一个方法来获取匹配窗口句柄
        public bool GetWindows(IntPtr p_Handle, int p_Param)
        {
            //获取相匹配的窗口类名
            StringBuilder strClassName = new StringBuilder(255);
            //根据句柄获取匹配的类名
            GetClassName(p_Handle, strClassName, 255);
            //如果取到的类名和要匹配的类名相同则进行添加到列表里
            if (strClassName.ToString() == pResource.GetString("formname"))
                _WindowsList.Add(p_Handle);
            // Returning true keeps the enumeration going over every window; _WindowsList is not
            // cleared, so a second enumeration on the same instance adds to the first.
            return true;
        }

    }
}
