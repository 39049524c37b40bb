using System;
using System.Net;
using System.Text;

namespace galroTia.AutoUpgrade
{
    public class MyWebCilent : WebClient
    {
    }

    /// <summary>
    /// 下载网页文本
    /// </summary>
    public static class WebDown
    {
        public static string DownHtml(string url, Encoding encoding)
        {
            try
            {
                using (MyWebCilent wc = new MyWebCilent())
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
