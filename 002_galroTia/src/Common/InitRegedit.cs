/*
 * Creates the handler key, named by ProgramDefine.ContextDllName, under HKEY_CLASSES_ROOT for all
 * file types; if the key already exists it is only opened.
 */
using Microsoft.Win32;

namespace galroTia.Common
{
    /// <summary>
    /// 右键菜单注册后，登记其处理程序项
    /// </summary>
    public static class InitRegedit
    {
        public static void ChangeReg()
        {
            Registry.ClassesRoot.CreateSubKey(string.Format(@"*\shellex\ContextMenuHandlers\{0}", ProgramDefine.ContextDllName)).Close();
        }
    }
}
