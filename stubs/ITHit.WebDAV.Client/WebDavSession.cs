// A plain stand-in for the third-party WebDAV client library ITHit.WebDAV.Client, written from its
// callers in 002_galroTia/src/WebDavClass/WebdavMethod.cs: only the types and members used there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ITHit.WebDAV.Client.Exceptions;
using ITHit.WebDAV.Client.Methods;

namespace ITHit.WebDAV.Client
{
    /// <summary>
    /// Entry point; keeps the licence string only (no check, no network work in the constructor).
    /// </summary>
    public class WebDavSession
    {
        private readonly string license;

        public WebDavSession(string license)
        {
            this.license = license;
        }

        /// <summary>PROPFIND Depth 0; NotFoundException if missing or not a collection.</summary>
        public IFolder OpenFolder(string href)
        {
            IFolder folder = OpenItem(href) as IFolder;
            if (folder == null)
            {
                throw new NotFoundException("Not a folder: " + href);
            }
            return folder;
        }

        /// <summary>PROPFIND Depth 0; NotFoundException on 404.</summary>
        public IHierarchyItem OpenItem(string href)
        {
            Uri uri = new Uri(href);
            List<HierarchyItem> items = Request.Propfind(uri, "0");
            if (items.Count == 0)
            {
                throw new NotFoundException("Not found: " + href);
            }
            return items[0];
        }

        /// <summary>PROPFIND Depth 0; NotFoundException if missing or a collection.</summary>
        public IItemContent OpenResource(string href)
        {
            IItemContent resource = OpenItem(href) as IItemContent;
            if (resource == null)
            {
                throw new NotFoundException("Not a resource: " + href);
            }
            return resource;
        }
    }

    internal class HierarchyItem : IHierarchyItem
    {
        public ItemType ItemType { get; set; }
        public Uri Href { get; set; }
        public string DisplayName { get; set; }
        public DateTime CreationDate { get; set; }

        public void Delete(LockUriTokenPair[] lockTokens)
        {
            // The lock tokens are ignored and the DELETE carries no If header in this stub.
            // ITHit.WebDAV.Client sends the given tokens with the request, so a DELETE of a locked
            // item can succeed there but fail here.
            Request.Send(Href, "DELETE", null).Close();
        }

        public void Delete()
        {
            Delete(null);
        }
    }

    internal class Folder : HierarchyItem, IFolder
    {
        public IHierarchyItem[] GetChildren(bool recursively)
        {
            List<HierarchyItem> items = Request.Propfind(Href, "1");
            // The folder's own entry: the one whose path equals the folder's, else the first one.
            int self = items.FindIndex(i => Request.SamePath(i.Href, Href));
            items.RemoveAt(self >= 0 ? self : 0);
            List<IHierarchyItem> result = new List<IHierarchyItem>(items);
            if (recursively)
            {
                foreach (HierarchyItem item in items)
                {
                    if (item is Folder)
                    {
                        result.AddRange(((Folder)item).GetChildren(true));
                    }
                }
            }
            return result.ToArray();
        }

        public IFolder CreateFolder(string name)
        {
            string href = Href.ToString();
            Uri uri = new Uri(href.EndsWith("/") ? href + name : href + "/" + name);
            Request.Send(uri, "MKCOL", null).Close();
            return new Folder { ItemType = ItemType.Folder, Href = Request.TrimSlash(uri), DisplayName = name, CreationDate = DateTime.Now };
        }
    }

    internal class Resource : HierarchyItem, IResource, IItemContent, IResumableUpload
    {
        public long ContentLength { get; set; }

        public IResumableUpload ResumableUpload
        {
            get { return this; }
        }

        public Stream GetWriteStream(long startIndex, long contentLength, long totalFileLength)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Href);
            request.Method = "PUT";
            request.AllowWriteStreamBuffering = false;
            request.ContentLength = contentLength;
            request.Headers.Set("Content-Range", "bytes " + startIndex + "-" + (startIndex + contentLength - 1) + "/" + totalFileLength);
            return new UploadStream(request);
        }
    }

    /// <summary>The request stream of a PUT; closing it ends the upload and reads the reply.</summary>
    internal class UploadStream : Stream
    {
        private readonly HttpWebRequest request;
        private Stream inner;

        public UploadStream(HttpWebRequest request)
        {
            this.request = request;
            inner = request.GetRequestStream();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return inner != null; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { inner.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && inner != null)
            {
                inner.Close();
                inner = null;
                Request.GetResponse(request).Close();
            }
            base.Dispose(disposing);
        }
    }
}
