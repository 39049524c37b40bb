/*
 * Adds and removes entries under HKEY_CLASSES_ROOT\*\shell so that Explorer shows a context-menu
 * command for every file type, and registers a shell extension by running a batch file. Each Add
 * method opens or creates the shell key. It then creates an item key with a command subkey, whose
 * default value runs a program on the clicked file, and closes the keys in reverse order.
 * IsContextNotAddMenuItem first turns the reg/unreg text files into batch files. It then runs
 * reg.bat only when the handler's key under ContextMenuHandlers is missing.
 */
namespace galroTia.Common;

using Microsoft.Win32;
using System;
using System.Windows.Forms;

/// <summary>
/// 系统右键菜单处理类
/// </summary>
public class SystemContextMenu
{
    private Guid myGuID = new Guid("4cef929f-5af6-4052-a4a0-ea9f8eda5463");
    /// <summary>
    /// 为文件添加右键菜单项
    /// </summary>
    /// <param name="itemName">要添加的菜单项名字</param>
    /// <param name="associatedProgramFullPath">菜单项关联的程序</param>
    public void AddFileContextMenuItem(string itemName, string associatedProgramFullPath)
    {
        // The shell key is opened writable (true) because the item key is created under it.
        RegistryKey shellKey = Registry.ClassesRoot.OpenSubKey(@"*\shell", true);
        if (shellKey == null)
        {
            shellKey = Registry.ClassesRoot.CreateSubKey("*\\shell");
        }
        // CreateSubKey opens the key when it already exists, so calling again with the same
        // itemName overwrites the command rather than failing.
        RegistryKey newItemRK = shellKey.CreateSubKey(itemName);
        RegistryKey commandRK = newItemRK.CreateSubKey("command");
        // Explorer replaces %1 with the selected file. itemName only sets the menu text, not the
        // command. Both paths are quoted, as either may hold spaces.
        commandRK.SetValue(String.Empty, "\"" + associatedProgramFullPath + "\" \"%1\"");
        commandRK.Close();
        newItemRK.Close();
        shellKey.Close();
    }
    /// <summary>
    /// 删除右键加入菜单。
    /// </summary>
    /// <param name="itemName"></param>
    public void DelFileContextMenuItem(string itemName)
    {
        RegistryKey shellKey = Registry.ClassesRoot.OpenSubKey(@"*\shell", true);
        if (shellKey == null)
        {
            shellKey = Registry.ClassesRoot.CreateSubKey("*\\shell");
        }
        // DeleteSubKeyTree removes the item key together with its command subkey and anything else
        // under it.
        shellKey.DeleteSubKeyTree(itemName);
        shellKey.Close();
    }
    /// <summary>
    /// 加入右键菜单图标
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="iconpath"></param>
    public void AddIconFileContextMenuItem(string itemName, string iconpath)
    {
        RegistryKey shellKey = Registry.ClassesRoot.OpenSubKey(@"*\shell", true);
        if (shellKey == null)
        {
            shellKey = Registry.ClassesRoot.CreateSubKey("*\\shell");
        }
        RegistryKey newItemRK = shellKey.CreateSubKey(itemName);
        RegistryKey commandRK = newItemRK.CreateSubKey("command");
        // Unlike AddFileContextMenuItem, the command always runs this application's own executable
        // on the clicked file.
        commandRK.SetValue(String.Empty, "\"" + Application.ExecutablePath + "\" \"%1\"");
        commandRK.Close();
        newItemRK.Close();
        shellKey.Close();
    }
    /// <summary>
    /// 注册设置右键菜单。
    /// </summary>
    /// <param name="startuppath"></param>
    public void IsContextNotAddMenuItem(string startuppath)
    {
        try
        {
            // Each pair is converted only while its .bat is missing; once the .bat exists, the
            // .txt is left untouched.
            ChangeBatFile(startuppath + @"\reg.txt", startuppath + @"\reg.bat");
            ChangeBatFile(startuppath + @"\unreg.txt", startuppath + @"\unreg.bat");
         
            // The handler counts as registered when this key exists; in that case reg.bat is
            // skipped and the opened key is only closed.
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(String.Format(@"*\shellex\ContextMenuHandlers\{0}", ProgramDefine.ContextDllName), true);
            if (key == null)
            {
        
                // Any exception from this call or the steps above is caught by the catch below, so
                // the caller gets no failure signal.
                RunBat(startuppath + @"\reg.bat");
            }
            else
            {
                key.Close();
            }
        }
        catch (Exception ex)
        {
           
        }
    }
    private void ChangeBatFile(string txtFile,string batFile)
    {
        try
        {

            System.IO.FileInfo file = new System.IO.FileInfo(batFile);
            if (!file.Exists)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(txtFile);
                // Copying and then deleting works as a move from .txt to .bat; a missing .txt
                // throws, the exception is swallowed, and no .bat is made.
                fi.CopyTo(batFile, true);
                fi.Delete();
            }

        }
        catch (Exception ex)
        {
          
        }
    }
    private void RunBat(string batPath)
    {
        System.Diagnostics.Process pc = new System.Diagnostics.Process();
        System.IO.FileInfo fi = new System.IO.FileInfo(batPath);
        // The working directory is the batch file's folder, so relative paths inside the batch
        // resolve next to it.
        pc.StartInfo.WorkingDirectory = fi.Directory.FullName; 
        pc.StartInfo.FileName = batPath;
        pc.StartInfo.CreateNoWindow = false;
        pc.Start();
        // The caller stays blocked until the batch process ends, so IsContextNotAddMenuItem
        // returns only after registration has run.
        pc.WaitForExit();
        pc.Close();
    }
}
