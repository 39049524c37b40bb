using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using galroTia.AutoUpgrade;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// The updater's own update through Constants.Update(). Its requests go through a proxy that is a
    /// listener of the test's: it serves UPDATE_URL's version file and updater, then is stopped.
    /// </summary>
    public class UpgradeTests
    {
        [Fact]
        public void UpdateFetchesTheServedUpdaterAndWritesNothingWithoutAServer()
        {
            string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.UPDATER_EXE_NAME);
            byte[] served = new byte[5000];
            new Random(14).NextBytes(served);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Serve(listener.AcceptTcpClient(), served);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                Constants.Update();
                Assert.Equal(served, File.ReadAllBytes(updater));

                File.Delete(updater);
                listener.Stop();
                Constants.Update();
                Assert.False(File.Exists(updater));
            }
            finally
            {
                listener.Stop();
                WebRequest.DefaultWebProxy = proxy;
                File.Delete(updater);
            }
        }

        /// <summary>Answers one proxy request: the version file, the updater, or 404.</summary>
        private static void Serve(TcpClient client, byte[] updater)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string target = reader.ReadLine().Split(' ')[1];
                while (reader.ReadLine() != "")
                {
                }
                byte[] body = target == Constants.UPDATE_URL + "/" + Constants.REMOTE_UPDATER_VERSION_FILE ? Encoding.UTF8.GetBytes("1.2.3.4")
                    : target == Constants.UPDATE_URL + "/" + Constants.UPDATER_EXE_NAME ? updater : null;
                string head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length;
                byte[] bytes = Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n");
                stream.Write(bytes, 0, bytes.Length);
                if (body != null)
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
