/*
 * Bundles an XML string and a DownloadClass so both can be handed from one form to another as a
 * single object; it only stores the two values.
 */
namespace galroTia.Model
{
    /// <summary>
    /// 跨窗体跳转加载
    /// </summary>
   public class CrossFormAddClass
    {
        /// <summary>
        /// add XML
        /// </summary>
        private string _addxml;

        public string AddXml
        {
            get { return _addxml; }
            set { _addxml = value; }
        }

        /// <summary>
        /// 下载类
        /// </summary>
        DownloadClass _downloaditem;

        public DownloadClass DownloadItem
        {
            get { return _downloaditem; }
            set { _downloaditem = value; }
        }
    }
}
