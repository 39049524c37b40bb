// A plain stand-in for the third-party WebDAV client library ITHit.WebDAV.Client, written from its
// callers in 002_galroTia/src/WebDavClass/WebdavMethod.cs: only the types and members used there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using ITHit.WebDAV.Client.Exceptions;

namespace ITHit.WebDAV.Client.Methods
{
    /// <summary>The HTTP requests behind the items, and the parsing of a DAV:multistatus reply.</summary>
    internal static class Request
    {
        private const string PropfindBody = "<?xml version=\"1.0\" encoding=\"utf-8\"?><D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>";

        public static HttpWebResponse Send(Uri uri, string method, string depth)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            if (depth != null)
            {
                request.Headers.Set("Depth", depth);
                byte[] body = Encoding.UTF8.GetBytes(PropfindBody);
                request.ContentType = "text/xml; charset=utf-8";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            return GetResponse(request);
        }

        /// <summary>GetResponse with 404 turned into NotFoundException.</summary>
        public static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                {
                    response.Close();
                    throw new NotFoundException("Not found: " + request.RequestUri);
                }
                // Only 404 is mapped to an exception of the library's namespace: any other HTTP
                // error leaves this stub as the plain WebException. ITHit.WebDAV.Client raises its
                // own exception types from ITHit.WebDAV.Client.Exceptions for other error statuses
                // as well.
                throw;
            }
        }

        public static List<HierarchyItem> Propfind(Uri uri, string depth)
        {
            List<HierarchyItem> items = new List<HierarchyItem>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (HttpWebResponse response = Send(uri, "PROPFIND", depth))
            using (Stream stream = response.GetResponseStream())
            {
                doc.Load(stream);
            }
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("d", "DAV:");
            foreach (XmlNode node in doc.SelectNodes("/d:multistatus/d:response", ns))
            {
                string href = Text(node, "d:href", ns);
                if (href == null)
                {
                    continue;
                }
                // Relative hrefs ("/a/b.txt") are put after the request's scheme, host and port.
                Uri itemUri = TrimSlash(href.StartsWith("/") ? new Uri(uri.GetLeftPart(UriPartial.Authority) + href) : new Uri(uri, href));
                bool isFolder = node.SelectSingleNode("d:propstat/d:prop/d:resourcetype/d:collection", ns) != null;
                HierarchyItem item;
                if (isFolder)
                {
                    item = new Folder { ItemType = ItemType.Folder };
                }
                else
                {
                    long length;
                    long.TryParse(Text(node, "d:propstat/d:prop/d:getcontentlength", ns), out length);
                    item = new Resource { ItemType = ItemType.Resource, ContentLength = length };
                }
                item.Href = itemUri;
                item.DisplayName = Text(node, "d:propstat/d:prop/d:displayname", ns) ?? LastSegment(itemUri);
                string date = Text(node, "d:propstat/d:prop/d:creationdate", ns) ?? Text(node, "d:propstat/d:prop/d:getlastmodified", ns);
                DateTime created;
                if (date != null && DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out created))
                {
                    item.CreationDate = created;
                }
                items.Add(item);
            }
            return items;
        }

        /// <summary>The same URL without a trailing '/' (except the root path "/").</summary>
        public static Uri TrimSlash(Uri uri)
        {
            string text = uri.AbsoluteUri;
            return uri.AbsolutePath.Length > 1 && text.EndsWith("/") ? new Uri(text.TrimEnd('/')) : uri;
        }

        public static bool SamePath(Uri a, Uri b)
        {
            return Uri.UnescapeDataString(a.AbsolutePath).TrimEnd('/') == Uri.UnescapeDataString(b.AbsolutePath).TrimEnd('/');
        }

        private static string LastSegment(Uri uri)
        {
            string path = uri.AbsolutePath.TrimEnd('/');
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
        }

        private static string Text(XmlNode node, string xpath, XmlNamespaceManager ns)
        {
            XmlNode found = node.SelectSingleNode(xpath, ns);
            string text = found == null ? null : found.InnerText.Trim();
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }
}
