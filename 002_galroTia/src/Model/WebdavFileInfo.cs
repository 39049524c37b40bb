/*
 * Holds one box entry's link, shown name, byte size, creation time and folder flag.
 */
using System;

namespace galroTia.Model
{
    /// <summary>
    /// 盒子上的文件或文件夹
    /// </summary>
    public class WebdavFileInfo
    {
        public string Href;
        public string DisplayName;
        public long Size;
        public DateTime CreateDate;
        public bool IsDir;
    }
}
