using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using galroTia.AutoUpgrade;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// The updater's own update through Constants.Update(). Its requests go through a proxy that is a
    /// listener of the test's: it opens the TLS tunnels asked for with a certificate made for the test,
    /// serves UPDATE_URL's version file and updater in them, then is stopped.
    /// </summary>
    public class UpgradeTests
    {
        [Fact]
        public void UpdateFetchesTheServedUpdaterOverTlsAndWritesNothingFromAnUntrustedOrMissingServer()
        {
            string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.UPDATER_EXE_NAME);
            byte[] served = new byte[5000];
            new Random(14).NextBytes(served);
            X509Certificate2 certificate = Certificate();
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
                        Serve(listener.AcceptTcpClient(), certificate, served);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
            try
            {
                // A machine that trusts the server's certificate, as one whose store holds its issuer.
                ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => cert.GetCertHashString() == certificate.GetCertHashString();
                Constants.Update();
                Assert.Equal(served, File.ReadAllBytes(updater));

                File.Delete(updater);
                ServicePointManager.ServerCertificateValidationCallback = null;
                Constants.Update();
                Assert.False(File.Exists(updater));

                listener.Stop();
                Constants.Update();
                Assert.False(File.Exists(updater));
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                listener.Stop();
                WebRequest.DefaultWebProxy = proxy;
                File.Delete(updater);
            }
        }

        /// <summary>A self-signed certificate for the update server's host, made with openssl.</summary>
        private static X509Certificate2 Certificate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galroTia-tls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string host = new Uri(Constants.UPDATE_URL).Host;
                Run("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=" + host + " -keyout key.pem -out cert.pem", dir);
                // Mono reads PKCS#12 files sealed with the older SHA-1 and 3DES scheme.
                Run("pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -inkey key.pem -in cert.pem -out cert.pfx -passout pass:test", dir);
                return new X509Certificate2(Path.Combine(dir, "cert.pfx"), "test");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Run(string arguments, string dir)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        /// <summary>
        /// Answers one proxy request: a tunnel to the update server's port 443, in which it answers the
        /// version file, the updater, or 404; any other request gets 404.
        /// </summary>
        private static void Serve(TcpClient client, X509Certificate2 certificate, byte[] updater)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string[] request = ReadHead(stream);
                Uri url = new Uri(Constants.UPDATE_URL);
                if (request[0] != "CONNECT" || request[1] != url.Host + ":443")
                {
                    Answer(stream, null);
                    return;
                }
                byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                stream.Write(established, 0, established.Length);
                using (SslStream tls = new SslStream(stream))
                {
                    try
                    {
                        tls.AuthenticateAsServer(certificate);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string target = ReadHead(tls)[1];
                    Answer(tls, target == url.AbsolutePath + "/" + Constants.REMOTE_UPDATER_VERSION_FILE ? Encoding.UTF8.GetBytes("1.2.3.4")
                        : target == url.AbsolutePath + "/" + Constants.UPDATER_EXE_NAME ? updater : null);
                }
            }
        }

        /// <summary>Reads a request head byte by byte and gives back its method and target.</summary>
        private static string[] ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    break;
                }
                head.Append((char)b);
            }
            return head.ToString().Split(' ');
        }

        private static void Answer(Stream stream, byte[] body)
        {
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
