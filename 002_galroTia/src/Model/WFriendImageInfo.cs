/*
 * Bundles a friend's head image with the IP address, TCP socket, form and ListViewEx it relates
 * to, plus an Isseted flag that starts false. Each property only reads or writes its backing
 * field, with no checks or side effects, so any consistency between these values is up to callers.
 */
using System.Windows.Forms;
using ListViewEmbeddedControls;
using System.Net.Sockets;
using System.Drawing;

namespace galroTia.Model
{
    public class WFriendImageInfo
    {
        private Bitmap _headImage;//图片
        private string _ipaddress;
        private Socket _tcpsocket;
        private Form _currForm;
        private ListViewEx _listview;
        private bool _isseted = false;
        public Bitmap HeadImage
        {
            get { return _headImage; }
            set { _headImage = value; }
        }
        public string Ipaddress
        {
            get { return _ipaddress; }
            set { _ipaddress = value; }
        }
        public bool Isseted
        {
            get { return _isseted; }
            set { _isseted = value; }
        }
        public Socket TcpSocket
        {
            get { return _tcpsocket; }
            set { _tcpsocket = value; }
        }
        public Form CurrForm
        {
            get { return _currForm; }
            set { _currForm = value; }
        }
        public ListViewEx Listview
        {
            get { return _listview; }
            set { _listview = value; }
        }
    }
}
