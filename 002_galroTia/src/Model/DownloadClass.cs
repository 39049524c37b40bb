/*
 * Holds the state of one download task: its ID, save location, file name, candidate URLs, sizes,
 * status and type. It also holds references to the forms that show the task and the positions of
 * its rows in their controls. Every member is a plain get/set pair with no checks, so the lists
 * stay null until a caller assigns them. Instances are shared between forms by reference, so a
 * change made through one holder is seen by all of them.
 */
using System.Collections.Generic;

namespace galroTia.Model
{
    public class DownloadClass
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
        private string _location;
        /// <summary>
        /// 保存位置
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }
        private string _filename;
        /// <summary>
        /// 文件名
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }
        /// <summary>
        /// Null until assigned, so callers must set it before iterating or adding to it.
        /// </summary>
        private List<string> _urllist;
        /// <summary>
        /// 地址
        /// </summary>
        public List<string > UrlList
        {
            get { return _urllist; }
            set { _urllist = value; }
        }
        /// <summary>
        /// Filesize and TotalFilesize are independent doubles; nothing here ties one to the other
        /// or fixes their unit.
        /// </summary>
        private double _filesize;
        /// <summary>
        /// 文件大小
        /// </summary>
        public double Filesize
        {
            get { return _filesize; }
            set { _filesize = value; }
        }
        private double _totalfilesize;
        /// <summary>
        /// 总共大小
        /// </summary>
        public double TotalFilesize
        {
            get { return _totalfilesize; }
            set { _totalfilesize = value; }
        }
        /// <summary>
        /// The three form references are held directly, so a DownloadClass keeps those forms
        /// reachable for as long as it is itself held.
        /// </summary>
        private DownloadTask _myform;
        /// <summary>
        /// 窗体1
        /// </summary>
        public DownloadTask MyForm
        {
            get { return _myform; }
            set { _myform = value; }
        }
        private AddTask _myaddtaskform;
        /// <summary>
        /// 窗体2
        /// </summary>
        public AddTask MyAddTaskForm
        {
            get { return _myaddtaskform; }
            set { _myaddtaskform = value; }
        }
        private MainForm  _mainform;
        /// <summary>
        /// 主窗体
        /// </summary>
        public MainForm MyMainForm
        {
            get { return _mainform; }
            set { _mainform = value; }
        }
        private string _status;
        /// <summary>
        /// 任务状态
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
        /// <summary>
        /// CurrItemIndex and CurrControlIndex are positions, not IDs, and nothing here updates them
        /// when rows or controls are added or removed.
        /// </summary>
        private int _currItemindex;
        /// <summary>
        /// 当前listview索引
        /// </summary>

        public int CurrItemIndex
        {
            get { return _currItemindex; }
            set { _currItemindex = value; }
        }

        private int _currControlindex;
        /// <summary>
        /// 当前panelcontrol索引
        /// </summary>
        public int CurrControlIndex
        {
            get { return _currControlindex; }
            set { _currControlindex = value; }
        }

        /// <summary>
        /// TaskIDLsit and DownTaskIDLsit are separate lists of task IDs; nothing here stops an ID
        /// from appearing in both or twice in one.
        /// </summary>
        private List<int > _taskidlsit;
        /// <summary>
        /// 排队的taskid
        /// </summary>

        public List<int> TaskIDLsit
        {
            get { return _taskidlsit; }
            set { _taskidlsit = value; }
        }
        /// <summary>
        /// 下载中的TaskID
        /// </summary>
        private List<int > _downtaskidlist;

        public List<int> DownTaskIDLsit
        {
            get { return _downtaskidlist; }
            set { _downtaskidlist = value; }
        }
          /// <summary>
        /// 增加文件类型字符串
        /// </summary>
        private string _filetype;
        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType
        {
            get { return _filetype; }
            set { _filetype = value; }
        }
    }
}
