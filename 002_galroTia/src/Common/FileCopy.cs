using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace galroTia.Common
{
    /// <summary>
    /// 本地与盒子之间的一次文件传输
    /// </summary>
    public class FileCopy
    {
        /// <summary>
        /// 源文件：下载时为盒子地址，上传时为本地路径
        /// </summary>
        public string SrcFile;
        /// <summary>
        /// 目标文件
        /// </summary>
        public string DstFile;
        /// <summary>
        /// 传输方向："get" 下载，"send" 上传
        /// </summary>
        public string TranType;
        public string Filename;
        public long Size;
        /// <summary>
        /// 传输状态：DONE_* 常量
        /// </summary>
        public int boxTranStatus;
        /// <summary>
        /// 是否已加入传输列表
        /// </summary>
        public bool AddToListView;
        public ListViewItem tListitem;
        public long position;
        //线程阻塞事件
        public ManualResetEvent manualReset = new ManualResetEvent(true);
        public List<Hashtable> FiletempRecord = new List<Hashtable>();
        public DateTime recordtime = DateTime.MinValue;
        public Hashtable temphash;
    }
}
