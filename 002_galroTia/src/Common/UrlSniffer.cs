using System;
using System.Collections;
using System.IO;
using System.Net;

namespace galroTia.Common
{
    /// <summary>
    /// 嗅探URL：名称、大小、类型
    /// </summary>
    public static class UrlSniffer
    {
        public static string GetSize(long size)
        {
            return PublicCommon.CountSize(size);
        }

        /// <summary>
        /// Asks the server for the URL and reads the reply's headers: URL, SIZE ("" when unknown),
        /// TYPE (the name's extension), ISDOWN ("1" for an attachment), CONTENTTYPE and NAME. A URL
        /// that can't be fetched gives empty values.
        /// </summary>
        public static Hashtable GetInfo(string url)
        {
            Hashtable info = new Hashtable();
            info["URL"] = url;
            info["SIZE"] = "";
            info["TYPE"] = "";
            info["ISDOWN"] = "0";
            info["CONTENTTYPE"] = "";
            info["NAME"] = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string name = Uri.UnescapeDataString(Path.GetFileName(response.ResponseUri.AbsolutePath));
                    string disposition = response.Headers["Content-Disposition"] ?? "";
                    int index = disposition.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
                    if (index >= 0)
                    {
                        name = disposition.Substring(index + 9).Trim('"', ' ', ';');
                    }
                    if (response.ContentLength >= 0)
                    {
                        info["SIZE"] = response.ContentLength.ToString();
                    }
                    info["TYPE"] = Path.GetExtension(name).TrimStart('.').ToLower();
                    info["ISDOWN"] = disposition.ToLower().Contains("attachment") ? "1" : "0";
                    info["CONTENTTYPE"] = response.ContentType ?? "";
                    info["NAME"] = name;
                }
            }
            catch (Exception)
            {
            }
            return info;
        }
    }
}
