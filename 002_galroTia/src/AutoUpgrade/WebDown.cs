/*
 * Downloads a page as text in the given encoding. Any failure, whether from the network, a bad URL
 * or decoding, returns an empty string instead of an exception, so callers cannot tell an error
 * from an empty page.
 */
using System;
using System.Net;
using System.Text;

namespace galroTia.AutoUpgrade
{
    /// <summary>
    /// 下载网页文本
    /// </summary>
    public static class WebDown
    {
        public static string DownHtml(string url, Encoding encoding)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.Encoding = encoding;
                    return wc.DownloadString(url);
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
