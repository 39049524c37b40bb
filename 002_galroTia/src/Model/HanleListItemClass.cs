/*
 * Packages a task ID, its form and one ListViewItem so a single object carries what is needed to
 * find and update that row; it only stores the three references.
 */
using System.Windows.Forms;

namespace galroTia.Model
{
    /// <summary>
    /// 异步方式操作listview的类
    /// </summary>
    public class HanleListItemClass
    {
        private int _taskID;
        /// <summary>
        /// 任务ID
        /// </summary>
        public int TaskID
        {
            get { return _taskID; }
            set { _taskID = value; }
        }
        private DownloadTask _myform;
        /// <summary>
        /// 窗体1
        /// </summary>
        public DownloadTask MyForm
        {
            get { return _myform; }
            set { _myform = value; }
        }
        /// <summary>
        /// The item is held by reference, so edits made through CurrItem change the row shown in
        /// its ListView.
        /// </summary>
        private ListViewItem _currItem;
        /// <summary>
        /// item
        /// </summary>
        public ListViewItem CurrItem
        {
            get { return _currItem; }
            set { _currItem = value; }
        }
    }
}
