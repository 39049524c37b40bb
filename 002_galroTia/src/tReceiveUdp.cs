/*
 * Pairs one received UDP string with the endpoint it came from, so a handler gets both as one
 * object; both properties are plain pass-throughs to their backing fields.
 */
using System.Net;

namespace galroTia
{
    /// <summary>
    /// UDP监听的字符串
    /// </summary>
    public class tReceiveUdp
    {
        /// <summary>
        /// UDP监听到的字符串
        /// </summary>
        private string _ReceivedUdpString;
        public string ReceivedUdpString
        {
            get { return _ReceivedUdpString; }
            set { _ReceivedUdpString = value; }
        }
        /// <summary>
        /// 发过来的IP地址
        /// </summary>
        private IPEndPoint _ReceivedUdpPoint;
        public IPEndPoint ReceivedUdpPoint
        {
            get { return _ReceivedUdpPoint; }
            set { _ReceivedUdpPoint = value; }
        }
    }
}
