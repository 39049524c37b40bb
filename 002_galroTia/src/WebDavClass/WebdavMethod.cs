/*
 * Wraps one WebDavSession, created in the constructor, for browsing and editing a WebDAV server:
 * listing a folder, reading a file length, deleting, creating folders, renaming and resuming
 * uploads. Every public operation catches every exception and reports failure only through its
 * return value (null, 0, false or an empty array) or not at all. RenameItem alone bypasses the
 * session and sends a raw MOVE request through WebRequest. GetDirAndFileInfo combines the static
 * helpers GetFolder and GetChildren, and SendFileContent relies on GetBufferSize to size its copy
 * buffer.
 */
using System;
using System.Collections.Generic;
using ITHit.WebDAV.Client;
using ITHit.WebDAV.Client.Exceptions;
using System.IO;
using galroTia.Model;
using ITHit.WebDAV.Client.Methods;
using System.Net;
using System.Linq;

namespace galroTia.WebDavClass
{
    public class WebdavMethod
    {
        /// <summary>
        /// Lower bound, in bytes, for the upload buffer chosen by GetBufferSize.
        /// </summary>
        const int minBufferSize = 1000;
        private string license = "YOUR_ITHIT_WEBDAV_LICENSE_XML";
        WebDavSession session;
        public WebdavMethod()
        {
            session = new WebDavSession(license);
        }
        /// <summary>
        /// 获取根目录
        /// </summary>
        /// <param name="session"></param>
        /// <param name="href"></param>
        /// <returns></returns>
        internal static IFolder GetFolder(WebDavSession session, string href)
        {
            IFolder folder = null;
            if (folder == null)
            {
                try
                {
                    // Only NotFoundException is caught, giving null for a missing folder; any
                    // other failure propagates to the caller.
                    folder = session.OpenFolder(href);
                }
                catch (NotFoundException)
                {
                    ;//文件夹不存在
                }
            }
            return folder;

        }
        /// <summary>
        /// 获取目录下的资源
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static IHierarchyItem[] GetChildren(IFolder folder)
        {
            try
            {
                return folder.GetChildren(false);
            }
            catch (Exception ex)
            {
                // Any failure yields an empty array, so callers see a folder that cannot be listed
                // as an empty one.
                return new IHierarchyItem[0] { };
            }
        }
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="Uri"></param>
        /// <returns></returns>
        public long WebdavFileLength(string Uri)
        {
            // Returns 0 when the target is missing, a folder or cannot be reached, so a missing
            // target and an empty file look the same to callers.
            long length = 0;
            try
            {
                IResource resource = session.OpenItem(Uri) as IResource;
                if (resource != null)
                {
                    length = resource.ContentLength;
                }
                return length;
            }
            catch (Exception ex)
            {
                return length;
            }
        }
        /// <summary>
        /// 获取目录列表
        /// </summary>
        /// <param name="href"></param>
        /// <returns></returns>
        public List<WebdavFileInfo> GetDirAndFileInfo(string href)
        {
            List<WebdavFileInfo> lists = new List<WebdavFileInfo>();
            try
            {
                // A missing folder skips the loop and the method returns an empty list; only an
                // exception during listing or sorting gives null.
                IFolder folder = GetFolder(session, href);
                if (folder != null)//如果当前目录下有文件或者文件夹
                {
                    IHierarchyItem[] items = GetChildren(folder);
                    for (int i = 0; i < items.Length; i++)
                    {
                        IHierarchyItem item = items[i];
                        IResource resource = null;
                        if (item.ItemType.ToString() != "Folder")//如果不是文件夹
                        {
                            resource = item as IResource;
                        }
                        WebdavFileInfo file = new WebdavFileInfo();
                        file.Href = item.Href.ToString();
                        file.DisplayName = item.DisplayName;
                        // Folders report size 0; files take their ContentLength from the IResource
                        // cast above.
                        file.Size = item.ItemType.ToString() == "Folder" ? 0 : resource.ContentLength;
                        file.CreateDate = item.CreationDate;
                        file.IsDir = item.ItemType.ToString() == "Folder";
                        lists.Add(file);
                    }
                }
                // OrderBy is a stable sort and each call re-sorts the whole sequence, so the last
                // key dominates: folders come first, then entries by DisplayName, and equal names
                // keep creation-date order. For example, file b, folder z and file a come out as
                // z, a, b.
                var sort = lists.OrderBy<WebdavFileInfo, DateTime>(s1 => s1.CreateDate).OrderBy<WebdavFileInfo, string>(s2 => s2.DisplayName).OrderByDescending<WebdavFileInfo, bool>(s3 => s3.IsDir);

                List<WebdavFileInfo> list = sort.ToList();
                return list;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        /// <param name="href"></param>
        public void DeleteItems(string href)
        {
            try//删除文件
            {
                LockUriTokenPair[] lockItems = new LockUriTokenPair[] { };
                // The item is deleted first as a generic hierarchy item with no lock tokens; the
                // second block then tries it again as a folder. Errors in either attempt are
                // ignored and the method returns normally either way.
                IHierarchyItem item = session.OpenItem(href);
                item.Delete(lockItems);
            }
            catch (Exception ex)
            {
            }
            try//删除文件夹
            {
                IFolder folder = session.OpenFolder(href);
                folder.Delete();
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="href"></param>
        public void CreateFolder(string href, string newname)
        {
            try
            {
                // newname is created inside the folder at href; any failure, such as a missing
                // parent folder, ends in the catch below with no report.
                IFolder folder = session.OpenFolder(href);
                //创建文件夹    
                folder.CreateFolder(newname);
            }
            catch (Exception ex)
            {
                ;//创建文件夹失败
            }
        }
        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="oldhref"></param>
        /// <param name="newhref"></param>
        public bool RenameItem(string oldhref, string newhref)
        {
            try
            {
                // MOVE with a Destination header renames or relocates the resource on the server;
                // Timeout -1 waits without limit and the current user's default credentials are
                // sent. GetResponse throws for error statuses, which the catch turns into false.
                WebRequest request = WebRequest.Create(oldhref);
                request.Method = "MOVE";
                request.Headers.Set("Destination", newhref);
                request.Timeout = -1;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.GetResponse().Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 断点续传
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="uploadedBytes"></param>
        /// <param name="toUpload"></param>
        /// <param name="fileSize"></param>
        /// <param name="dstFile"></param>
        public void SendFileContent(FileInfo fi, long uploadedBytes, long toUpload, long fileSize, string dstFile)
        {
            try
            {
                IItemContent resource = session.OpenResource(dstFile);
                // The write stream covers toUpload bytes starting at offset uploadedBytes of a
                // fileSize-byte file, and the local file is moved to the same offset so both sides
                // stay aligned.
                using (Stream streamResource = resource.ResumableUpload.GetWriteStream(uploadedBytes, toUpload, fileSize))
                {
                    using (FileStream stream = fi.OpenRead())
                    {
                        int buffSize = GetBufferSize(toUpload);
                        byte[] buffer = new byte[buffSize];
                        int bytes;
                        long written = 0;
                        stream.Position = uploadedBytes;
                        // written counts bytes already written; the loop stops at end of file or
                        // once toUpload bytes are sent.
                        while (((bytes = stream.Read(buffer, 0, buffSize)) > 0) && written < toUpload)
                        {
                            if (streamResource.CanWrite)
                            {
                                streamResource.Write(buffer, 0, bytes);
                                written += bytes;

                                // Shrinking buffSize to the bytes still owed keeps the next Read
                                // from overshooting: with toUpload = 2500 the buffer is 1000,
                                // reads go 1000, 1000, then 500, after which written equals
                                // toUpload. The loop condition reads once more before testing
                                // written, but those bytes are never written.
                                int left = (int)(toUpload - written);
                                if (left < buffSize && left > 0)
                                    buffSize = left;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                ;//断点续传失败
            }
        }
        private static int GetBufferSize(long fileSize)
        {
            // A quarter of the size, clamped between 1000 bytes and 1 MiB: 2000 gives 1000, 40000
            // gives 10000, and 10 MiB gives 1048576.
            long bufSize = fileSize / 4;
            if (bufSize < minBufferSize)
                bufSize = minBufferSize;

            return bufSize > 1024 * 1024 ? 1024 * 1024 : (int)bufSize;
        }
    }
}
