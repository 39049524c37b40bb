/*
 * Holds the state kept for one peer: its IP address, member type and nickname, UDP and TCP
 * sockets, a TcpClient and a TcpListener, and three lists of tFileinfo transfers. A tFileinfo can
 * point back to a TelroliaFriend through its Parent field. Every property is a plain pass-through
 * to its backing field.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

namespace galroTia
{
    public class TelroliaFriend
    {    /// <summary>
        /// IP地址
        /// </summary>
        private IPAddress _IPpoint;
        public IPAddress IPpoint
        {
            get { return _IPpoint; }
            set { _IPpoint = value; }
        }
        /// <summary>
        /// Reads IPpoint on every call, so it throws NullReferenceException until IPpoint has been
        /// assigned.
        /// </summary>
        public string FriendIP
        {
            get { return _IPpoint.ToString(); }
        }
        /// <summary>
        /// 类型:可接受、未接受
        /// </summary>
        private string _MemberType;
        public string MemberType
        {
            get { return _MemberType; }
            set { _MemberType = value; }
        }
        /// <summary>
        /// 昵称
        /// </summary>
        private string _NickName = "";
        /// <summary>
        /// Defaults to an empty string, so it is null only if a caller assigns null.
        /// </summary>
        public string NickName
        {
            get { return _NickName; }
            set { _NickName = value; }
        }
        private Socket _UdpSocket;
        public Socket UdpSocket
        {
            get { return _UdpSocket; }
            set { _UdpSocket = value; }
        }
        private Socket _TcpSocket;
        public Socket TcpSocket
        {
            get { return _TcpSocket; }
            set { _TcpSocket = value; }
        }

        /// <summary>
        /// The three transfer lists start empty rather than null, but their setters accept any
        /// value, including null.
        /// </summary>
        private List<tFileinfo> _TelroliaFileInfo = new List<tFileinfo>();
        public List<tFileinfo> TelroliaFileInfo
        {
            get { return _TelroliaFileInfo; }
            set { _TelroliaFileInfo = value; }
        }
        private List<tFileinfo> _TelroliaFileInfoHistory = new List<tFileinfo>();
        public List<tFileinfo> TelroliaFileInfoHistory
        {
            get { return _TelroliaFileInfoHistory; }
            set { _TelroliaFileInfoHistory = value; }
        }
        private List<tFileinfo> _TelroliaFileInfoTemp = new List<tFileinfo>();
        public List<tFileinfo> TelroliaFileInfoTemp
        {
            get { return _TelroliaFileInfoTemp; }
            set { _TelroliaFileInfoTemp = value; }
        }

        private TcpClient _myTcp;

        public TcpClient myTcp
        {
            get { return _myTcp; }
            set { _myTcp = value; }
        }

        private TcpListener _myListen;

        public TcpListener myListen
        {
            get { return _myListen; }
            set { _myListen = value; }
        }

    }
}
