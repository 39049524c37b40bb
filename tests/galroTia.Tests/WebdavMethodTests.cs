/*
 * Tests WebdavMethod against a live WebDAV server. The fixture fills a temp folder with fixed
 * entries, starts rclone serving it on a free loopback port, and returns once that port accepts a
 * connection. xUnit makes one fixture for the whole class, so every test shares the server and its
 * folder, and each test works in its own subfolder (list, create, delete) so they do not disturb
 * each other. Results are checked against the method's return values and directly on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using galroTia.Model;
using galroTia.WebDavClass;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// Runs "rclone serve webdav" on 127.0.0.1 with a free port over a temp folder, and kills it at the end.
    /// </summary>
    public class RcloneWebdavFixture : IDisposable
    {
        private readonly Process process;

        public string Dir { get; }
        /// <summary>Like the program's WebdavRootpath: http://127.0.0.1:PORT, no trailing '/'.</summary>
        public string Root { get; }

        public RcloneWebdavFixture()
        {
            // A GUID in the name keeps the folders of separate runs apart.
            Dir = Path.Combine(Path.GetTempPath(), "galroTia-dav-" + Guid.NewGuid().ToString("N"));
            // zdir is made before adir, so the listing test shows that the order comes from
            // sorting, not from creation.
            Directory.CreateDirectory(Path.Combine(Dir, "list", "zdir"));
            Directory.CreateDirectory(Path.Combine(Dir, "list", "adir"));
            File.WriteAllText(Path.Combine(Dir, "list", "b.txt"), "hello");
            File.WriteAllBytes(Path.Combine(Dir, "list", "a.bin"), new byte[100000]);
            Directory.CreateDirectory(Path.Combine(Dir, "create"));
            Directory.CreateDirectory(Path.Combine(Dir, "delete", "gone dir"));
            File.WriteAllText(Path.Combine(Dir, "delete", "gone dir", "inside.txt"), "x");
            File.WriteAllText(Path.Combine(Dir, "delete", "gone.txt"), "x");

            // Port 0 makes the system pick a free port; the listener is stopped at once so rclone
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Root = "http://127.0.0.1:" + port;

            ProcessStartInfo info = new ProcessStartInfo("rclone",
                "serve webdav \"" + Dir + "\" --addr 127.0.0.1:" + port + " --dir-cache-time 0s -q");
            info.UseShellExecute = false;
            process = Process.Start(info);
            // Polls up to 150 times, 100 ms apart (about 15 s), and the first successful
            // connection ends the constructor.
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // A constructor that throws leaves no object for anyone to dispose, so the process and
            // folder are cleaned up here before the failure.
            Dispose();
            throw new InvalidOperationException("rclone serve webdav did not answer on port " + port);
        }

        public void Dispose()
        {
            // Cleanup failures are swallowed so they do not fail the test run.
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                Directory.Delete(Dir, true);
            }
            catch (Exception)
            {
            }
        }
    }

    public class WebdavMethodTests : IClassFixture<RcloneWebdavFixture>
    {
        private readonly RcloneWebdavFixture dav;

        public WebdavMethodTests(RcloneWebdavFixture dav)
        {
            this.dav = dav;
        }

        [Fact]
        public void ListsFolderWithFoldersFirstAndExactSizes()
        {
            List<WebdavFileInfo> list = new WebdavMethod().GetDirAndFileInfo(dav.Root + "/list");

            // Folders come first, then files, each group in alphabetical order.
            Assert.Equal(new[] { "adir", "zdir", "a.bin", "b.txt" }, list.Select(f => f.DisplayName));
            Assert.Equal(new[] { true, true, false, false }, list.Select(f => f.IsDir));
            // Folders report size 0, while files report exact byte counts: 100000 zero bytes and
            // the 5 bytes of "hello".
            Assert.Equal(new long[] { 0, 0, 100000, 5 }, list.Select(f => f.Size));
            // Href is the full URL, the root plus the item's path.
            Assert.Equal(dav.Root + "/list/adir", list[0].Href);
            Assert.Equal(dav.Root + "/list/b.txt", list[3].Href);
            Assert.Equal(100000, new WebdavMethod().WebdavFileLength(dav.Root + "/list/a.bin"));
        }

        [Fact]
        public void CreateFolderMakesItOnDisk()
        {
            new WebdavMethod().CreateFolder(dav.Root + "/create", "new folder");

            Assert.True(Directory.Exists(Path.Combine(dav.Dir, "create", "new folder")));
        }

        [Fact]
        public void DeleteItemsRemovesFolderAndFile()
        {
            WebdavMethod method = new WebdavMethod();
            method.DeleteItems(dav.Root + "/delete/gone dir");
            method.DeleteItems(dav.Root + "/delete/gone.txt");

            Assert.False(Directory.Exists(Path.Combine(dav.Dir, "delete", "gone dir")));
            Assert.False(File.Exists(Path.Combine(dav.Dir, "delete", "gone.txt")));
        }

        [Fact]
        public void MissingHrefGivesEmptyList()
        {
            // A folder that does not exist gives an empty list, not null.
            List<WebdavFileInfo> list = new WebdavMethod().GetDirAndFileInfo(dav.Root + "/no such folder");

            Assert.NotNull(list);
            Assert.Empty(list);
        }
    }
}
