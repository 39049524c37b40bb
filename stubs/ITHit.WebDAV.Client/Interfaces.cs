// A plain stand-in for the third-party WebDAV client library ITHit.WebDAV.Client, written from its
// callers in 002_galroTia/src/WebDavClass/WebdavMethod.cs: only the types and members used there.
using System;
using System.IO;

namespace ITHit.WebDAV.Client
{
    public enum ItemType
    {
        Resource,
        Folder
    }

    public class LockUriTokenPair
    {
    }

    public interface IHierarchyItem
    {
        ItemType ItemType { get; }
        /// <summary>Absolute URL; folders without a trailing '/'.</summary>
        Uri Href { get; }
        string DisplayName { get; }
        DateTime CreationDate { get; }
        void Delete(LockUriTokenPair[] lockTokens);
    }

    public interface IFolder : IHierarchyItem
    {
        IHierarchyItem[] GetChildren(bool recursively);
        IFolder CreateFolder(string name);
        void Delete();
    }

    public interface IResource : IHierarchyItem
    {
        long ContentLength { get; }
    }

    public interface IItemContent
    {
        IResumableUpload ResumableUpload { get; }
    }

    public interface IResumableUpload
    {
        /// <summary>PUT of bytes startIndex..startIndex+contentLength-1 of a file of totalFileLength
        /// bytes; the request is sent when the returned stream is closed.</summary>
        Stream GetWriteStream(long startIndex, long contentLength, long totalFileLength);
    }
}

namespace ITHit.WebDAV.Client.Exceptions
{
    /// <summary>The server answered 404 Not Found (or the item is not of the kind asked for).</summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}
