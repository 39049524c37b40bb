/*
 * Describes one file transfer: its identity, names and paths, status, byte counts, a speed limit,
 * and the BackgroundWorker, ListViewItem and wait handle used while it runs. The class holds state
 * only; none of its members performs any transfer work. Its ManualResetEvent is created signaled,
 * so a thread waiting on it passes until Reset is called and blocks until Set is called again.
 * recordtime starts at DateTime.MinValue, which marks it as not yet recorded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Collections;

namespace galroTia
{
    /// <summary>
    /// 文件信息
    /// </summary>
    public class tFileinfo
    {
        /// <summary>
        /// Back-reference to the owning peer; it stays null until a caller assigns it.
        /// </summary>
        public TelroliaFriend Parent;
        /// <summary>
        /// 文件唯一编号
        /// </summary>
        private Guid _fileIdent;
        public Guid fileIdent
        {
            get { return _fileIdent; }
            set { _fileIdent = value; }
        }
        /// <summary>
        /// 文件名
        /// </summary>
        private string _fileName;
        public string fileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        /// <summary>
        /// 临时文件路径
        /// </summary>
        private string _filepath;
        public string filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }
        /// <summary>
        /// 存储路径
        /// </summary>
        private string _savefilepath;
        public string savefilepath
        {
            get { return _savefilepath; }
            set { _savefilepath = value; }
        }
        /// <summary>
        /// 文件状态：1:待接受 2：已接受
        /// </summary>
        private int _filestatus;
        public int filestatus
        {
            get { return _filestatus; }
            set { _filestatus = value; }
        }
        private int _working;
        public int working
        {
            get { return _working; }
            set { _working = value; }
        }

        /// <summary>
        /// Stays null until a caller assigns a worker; nothing in this class starts or cancels it.
        /// </summary>
        private BackgroundWorker _mywork;
        public BackgroundWorker mywork
        {
            get { return _mywork; }
            set { _mywork = value; }
        }
        /// <summary>
        /// 总大小
        /// </summary>
        private long _filesize;
        /// <summary>
        /// filesize, realsize and copysize are all byte counts held as long, so sizes above 2 GB
        /// fit without overflow.
        /// </summary>
        public long filesize
        {
            get { return _filesize; }
            set { _filesize = value; }
        }
        /// <summary>
        /// 当前接收或发送大小
        /// </summary>
        private long _realsize;
        public long realsize
        {
            get { return _realsize; }
            set { _realsize = value; }
        }
        /// <summary>
        /// 续传大小
        /// </summary>
        private long _copysize;
        public long copysize
        {
            get { return _copysize; }
            set { _copysize = value; }
        }
        /// <summary>
        /// 成功都想之后必须发送302
        /// </summary>
        private int _Is303Done;
        public int Is303Done
        {
            get { return _Is303Done; }
            set { _Is303Done = value; }
        }
        /// <summary>
        /// 文件新建时候关联文件窗体所关联的ListView控件
        /// </summary>
        public ListViewItem tListitem;
        /// <summary>
        /// 限制速度
        /// </summary>
        private int _bytesize;

        /// <summary>
        /// Held as an int, unlike the long byte counts above.
        /// </summary>
        public int bytesize
        {
            get { return _bytesize; }
            set { _bytesize = value; }
        }
        //线程阻塞事件
        public ManualResetEvent manualReset = new ManualResetEvent(true);

        //所有未校验字节文件
        public List<Hashtable> FiletempRecord = new List<Hashtable>();

        /// <summary>
        /// 是否执行
        /// </summary>
        public DateTime recordtime = DateTime.MinValue;

        public Hashtable temphash;
    }
}
