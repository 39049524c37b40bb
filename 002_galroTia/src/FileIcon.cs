/*
 * Gets the small shell icon for a file extension or for one of the keys "disk", "movedisk",
 * "folder" and "unknownfile". For .exe and .com, and for those keys, GetIcon and ExtractIcon use a
 * fixed index in SHELL32.DLL in the system folder. Other extensions are resolved through
 * HKEY_CLASSES_ROOT: the extension key's default value names a file class, and that class's
 * DefaultIcon default value gives "path,index". ExtractIcon asks ExtractIconEx for one icon, frees
 * the native large handle at once, and copies the small one into a managed Icon before freeing its
 * handle. The large output always comes back null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;

namespace galroTia
{
    internal class FileIcon
    {
        [DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr ExtractIconEx(string filePath, int iconIndex, out IntPtr phiconLarge, out IntPtr phiconSmall, uint numIcons);
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// The extension is expected with its leading dot, such as ".txt". The comparison is
        /// case-sensitive, so ".EXE" goes through the registry lookup.
        /// </summary>
        public static void GetIcon(string extension, out Icon large, out Icon small)
        {
            string iconSourceFilePath = null; int iconIndex = 0;
            #region Retrive icon source file path and index in the source file

            if (extension.Equals(".exe") || extension.Equals(".com"))
            {
                // An executable file has its own customized or embeded icon
                iconSourceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\SHELL32.DLL";
                iconIndex = 2;		// This is very strange. This index is a magic number.
            }
            else
            {
                // Any failure here is swallowed: a missing key, a DefaultIcon value that is not a
                // string (making Trim throw), or an index that int.Parse rejects. The path is then
                // left null, or set with index 0 if only the parse failed.
                try
                {
                    using (Microsoft.Win32.RegistryKey regKeyFileType = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(extension))
                    {
                        if (regKeyFileType != null)
                        {
                            string fileClassName = regKeyFileType.GetValue("") as string;	// such as txtfile
                            if (fileClassName != null)
                            {
                                using (Microsoft.Win32.RegistryKey regKeyDefaultIcon = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileClassName + @"\DefaultIcon"))
                                {
                                    if (regKeyDefaultIcon != null)
                                    {
                                        string filePathOfIconInfo = (regKeyDefaultIcon.GetValue("") as string).Trim();
                                        // For example, "C:\x\app.exe",1 loses its leading quote
                                        // and splits into C:\x\app.exe" and 1. The remaining quote
                                        // is trimmed off below, giving index 1.
                                        string[] fileNameOfIconInfo = filePathOfIconInfo.Trim('\"').Trim('\"').Split(',');
                                        
                                        iconSourceFilePath = fileNameOfIconInfo[0].Trim().Trim('\"');
                                        // The path is used as written, so a value containing
                                        // environment variables such as %SystemRoot% later fails
                                        // File.Exists and no icon is returned.
                                        iconIndex = fileNameOfIconInfo.Length > 1 ? int.Parse(fileNameOfIconInfo[1].Trim()) : 0;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { }
            }


            #endregion
            // The extension is passed on so ExtractIcon can still recognise the special keys.
            ExtractIcon(extension, iconSourceFilePath, iconIndex, out large, out small);
        }
        public static void ExtractIcon(string extension, string iconSourceFilePath, int iconIndex, out Icon large, out Icon small)
        {
            // large is never assigned afterwards, so it always returns null.
            large = null;
            small = null; IntPtr largeIconHandle, smallIconHandle;

            // These keys ignore the path and index passed in, and skip the File.Exists check.
            switch (extension)
            {
                case "disk":
                    iconSourceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\SHELL32.DLL";
                    iconIndex = 8;
                    FileIcon.ExtractIconEx(iconSourceFilePath, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                    // Only the small icon is used, so the large one is released at once.
                    FileIcon.DestroyIcon(largeIconHandle);
                    try
                    {
                        // Clone makes a managed copy, so the native handle can be destroyed right
                        // after. If FromHandle or Clone throws, the handle is not destroyed and
                        // small stays null.
                        small = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                        FileIcon.DestroyIcon(smallIconHandle);
                    }
                    catch (Exception ex)
                    {

                    }
                    return;
                case "movedisk":
                    iconSourceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\SHELL32.DLL";
                    iconIndex = 7;
                    FileIcon.ExtractIconEx(iconSourceFilePath, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                    FileIcon.DestroyIcon(largeIconHandle);
                    try
                    {
                        small = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                        FileIcon.DestroyIcon(smallIconHandle);
                    }
                    catch (Exception ex)
                    {

                    }
                    return;
                case "folder":
                    iconSourceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\SHELL32.DLL";
                    iconIndex = 3;
                    FileIcon.ExtractIconEx(iconSourceFilePath, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                    FileIcon.DestroyIcon(largeIconHandle);
                    try
                    {
                        small = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                        FileIcon.DestroyIcon(smallIconHandle);
                    }
                    catch (Exception ex)
                    {

                    }
                    return;
                case "unknownfile":
                    iconSourceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\SHELL32.DLL";
                    iconIndex = 0;
                    FileIcon.ExtractIconEx(iconSourceFilePath, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                    FileIcon.DestroyIcon(largeIconHandle);
                    try
                    {
                        small = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                        FileIcon.DestroyIcon(smallIconHandle);
                    }
                    catch (Exception ex)
                    {

                    }
                    return;
            }



            // A null or missing path leaves small null.
            if (File.Exists(iconSourceFilePath))
            {
                FileIcon.ExtractIconEx(iconSourceFilePath, iconIndex, out largeIconHandle, out smallIconHandle, 1);
                FileIcon.DestroyIcon(largeIconHandle);
                try
                {
                    small = (Icon)System.Drawing.Icon.FromHandle(smallIconHandle).Clone();
                    FileIcon.DestroyIcon(smallIconHandle);
                }
                catch (Exception ex)
                {

                }
            }
        }
    }
}
