/*
 * Drives the running main window end to end against a real WebDAV server. BoxServer fills a
 * temporary folder with a fixed tree and serves it. Each BoxTests case calls the window's private
 * handlers through the shared fixture, then checks both the panes' lists and the files on disk.
 * Work on controls goes through Form.Invoke, and waits poll with WaitFor because listings and
 * transfers finish asynchronously. All tests share one server and one window. So tests that change
 * the tree work in a folder of their own, and a test that stops the server starts it again in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ListViewEmbeddedControls;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// Serves a temp folder over WebDAV on 127.0.0.1:80, where the running MainForm looks for the box
    /// (GALROTIA_BOX_IP=127.0.0.1), with "rclone serve webdav"; Stop and Start switch it off and on.
    /// </summary>
    public class BoxServer : IDisposable
    {
        private Process process;

        /// <summary>
        /// A fresh GUID in the name keeps runs from sharing a folder; the "N" format gives 32 hex
        /// digits with no dashes.
        /// </summary>
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "galroTia-box-" + Guid.NewGuid().ToString("N"));
        /// <summary>Holds the tests' local files; removed with the box folder.</summary>
        public string Local { get { return Dir + "-local"; } }

        public BoxServer()
        {
            // These folders plus a.txt are exactly the root listing that Connect waits for, so
            // adding an entry here means adding its name there too.
            foreach (string dir in new[] { "browse/inner", "edit/gone dir", "down", "more", "rows", "up" })
            {
                Directory.CreateDirectory(Path.Combine(Dir, dir));
            }
            File.WriteAllText(Path.Combine(Dir, "a.txt"), "root");
            File.WriteAllText(Path.Combine(Dir, "browse/inner/deep.txt"), "deep");
            File.WriteAllText(Path.Combine(Dir, "edit/b.txt"), "b");
            File.WriteAllText(Path.Combine(Dir, "edit/gone.txt"), "x");
            File.WriteAllText(Path.Combine(Dir, "down/a.txt"), "from the box");
            File.WriteAllBytes(Path.Combine(Dir, "down/d.bin"), Bytes(300000));
            Start();
        }

        /// <summary>
        /// Seeding Random with the count makes the same length always yield the same bytes in one
        /// runtime: two calls with 1000 give equal arrays.
        /// </summary>
        public static byte[] Bytes(int count)
        {
            byte[] bytes = new byte[count];
            new Random(count).NextBytes(bytes);
            return bytes;
        }

        public void Start()
        {
            // --ignore-checksum: the box checks no sum after an upload, so a cancelled upload's file can be deleted at once
            ProcessStartInfo info = new ProcessStartInfo("rclone", "serve webdav \"" + Dir + "\" --addr 127.0.0.1:80 --dir-cache-time 0s --ignore-checksum -q");
            info.UseShellExecute = false;
            process = Process.Start(info);
            // Tries a TCP connect up to 150 times, 100 ms apart (about 15 seconds), and returns at
            // the first accepted connection.
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 80))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("rclone serve webdav did not answer on 127.0.0.1:80");
        }

        public void Stop()
        {
            // Kill is skipped when the process has already ended, and the wait of up to 5 seconds
            // keeps a following Start from meeting the old process.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }

        public void Dispose()
        {
            Stop();
            // Cleanup errors are ignored, so a folder that can't be removed doesn't fail the run.
            try
            {
                Directory.Delete(Dir, true);
                Directory.Delete(Local, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Tests in the MainForm collection don't run in parallel with each other, since they share one
    /// window. BoxServer is made once for this class and shared by all its tests.
    /// </summary>
    [Collection("MainForm")]
    public class BoxTests : IClassFixture<BoxServer>
    {
        private readonly MainFormFixture app;
        private readonly BoxServer box;
        private readonly ListView net;
        private readonly ListViewEx rows;

        public BoxTests(MainFormFixture app, BoxServer box)
        {
            this.app = app;
            this.box = box;
            // NetFileList is the box pane and TranListViewex the transfer list; both are fetched
            // from the window by field name.
            net = app.Get<ListView>("NetFileList");
            rows = app.Get<ListViewEx>("TranListViewex");
        }

        private string[] Names()
        {
            // Gives the box pane's item texts in display order; WaitForNames compares them as an
            // ordered sequence.
            return net.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private void WaitForNames(params string[] names)
        {
            // The match is order sensitive, and the expected lists put folders before files. The
            // failure message reads the names again on the UI thread to show what the pane held.
            Assert.True(app.WaitFor(() => Names().SequenceEqual(names)), "box pane shows " + string.Join(", ", (string[])app.Form.Invoke((Func<string[]>)Names)));
        }

        /// <summary>
        /// Sets Selected on every item, so items not named are deselected and an earlier selection
        /// doesn't leak into the next action; an unknown name selects nothing.
        /// </summary>
        private void Select(ListView list, params string[] names)
        {
            app.Form.Invoke((Action)(() =>
            {
                foreach (ListViewItem item in list.Items)
                {
                    item.Selected = names.Contains(item.Text);
                }
            }));
        }

        private void Connect()
        {
            // Calls the box button's handler directly, then polls until the root listing appears.
            app.Call("PBWifi_Click", null, EventArgs.Empty);
            WaitForNames("browse", "down", "edit", "more", "rows", "up", "a.txt");
        }

        /// <summary>Makes a new empty folder under "more" on the box and opens it; gives back its path.</summary>
        private string IntoNew()
        {
            // Each call makes a fresh folder under "more", so upload and download tests start from
            // an empty pane and don't see each other's files. The folder exists on disk before
            // Connect, so the listing of "more" already contains it.
            string name = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(box.Dir, "more", name));
            Connect();
            Select(net, "more");
            app.Call("NetFileList_DoubleClick", net, EventArgs.Empty);
            // Only presence is checked, since "more" also holds every earlier test's folder.
            Assert.True(app.WaitFor(() => Names().Contains(name)), "no folder " + name);
            Into(name);
            return Path.Combine(box.Dir, "more", name);
        }

        /// <summary>Opens a folder of the box pane by double-click and waits for its listing.</summary>
        private void Into(string folder, params string[] names)
        {
            Select(net, folder);
            app.Call("NetFileList_DoubleClick", net, EventArgs.Empty);
            // With no names given, this waits for an empty pane, which is how a freshly made
            // folder looks.
            WaitForNames(names);
        }

        private string Say(string key)
        {
            // Expected messages come from the app's own resource manager, so the asserts follow
            // whatever language the strings hold.
            return app.Get<ResourceManager>("pResource").GetString(key);
        }

        private static List<Control> Descendants(Control parent)
        {
            List<Control> all = new List<Control>();
            // Walks breadth-first without recursion. With c at -1 it adds the parent's children,
            // then each pass adds the children of all[c], and the loop ends once c catches up with
            // the growing list. A form holding a panel with two buttons gives [panel, button,
            // button].
            for (int c = -1; c < all.Count; c++)
            {
                all.AddRange((c < 0 ? parent : all[c]).Controls.Cast<Control>());
            }
            return all;
        }

        /// <summary>
        /// Waits on another thread for a dialog over the main window, presses its button with the given
        /// text and gives back what the dialog said.
        /// </summary>
        private static Task<string> Answer(string button)
        {
            // Must be started before the action that shows the dialog, since a modal dialog keeps
            // that action from returning until a button is pressed.
            return Task.Run(() =>
            {
                // Polls every 100 ms for up to 300 tries, about 30 seconds. If no dialog appears
                // it gives null, which makes the caller's check fail.
                for (int i = 0; i < 300; i++)
                {
                    // ToArray takes a snapshot of OpenForms, which the UI thread may change
                    // meanwhile; any visible form other than MainForm counts as the dialog.
                    Form dialog = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(f => !(f is MainForm) && f.Visible);
                    if (dialog != null)
                    {
                        return (string)dialog.Invoke((Func<string>)(() =>
                        {
                            // The message comes from a private msgbox_text field when the dialog
                            // type has one, else from all its labels joined with '|'. The button
                            // is matched by exact text, and First throws when none matches.
                            FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                            string said = text != null ? (string)text.GetValue(dialog) : string.Join("|", Descendants(dialog).OfType<Label>().Select(l => l.Text));
                            Descendants(dialog).OfType<Button>().First(b => b.Text == button).PerformClick();
                            return said;
                        }));
                    }
                    Thread.Sleep(100);
                }
                return null;
            });
        }

        /// <summary>Types a name into the box pane's open label edit and presses Enter.</summary>
        private void TypeName(string name)
        {
            // The label-edit TextBox lives inside the ListView's private item_control child, so it
            // is reached by reflection.
            Control items = (Control)typeof(ListView).GetField("item_control", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(net);
            TextBox edit = null;
            Assert.True(app.WaitFor(() => (edit = items.Controls.OfType<TextBox>().FirstOrDefault(t => t.Visible)) != null), "no label edit open");
            app.Form.Invoke((Action)(() =>
            {
                edit.Text = name;
                // Enter is sent through the protected OnKeyDown, as a real keystroke would reach
                // the edit box, to commit the new name.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(edit, new object[] { new KeyEventArgs(Keys.Enter) });
            }));
        }

        /// <summary>The transfer row of a file: its status text and progress.</summary>
        private Tuple<string, int> Row(string name)
        {
            // Takes the last row with that name, so after a repeated transfer of a file the newest
            // row is read. Column 1 holds the name, column 3 a progress bar and column 5 the
            // status control, and the row's Tag is the key GetEmbeddedControl looks controls up
            // by.
            return (Tuple<string, int>)app.Form.Invoke((Func<Tuple<string, int>>)(() =>
            {
                ListViewItem row = rows.Items.Cast<ListViewItem>().LastOrDefault(r => r.SubItems[1].Text == name);
                if (row == null)
                {
                    return null;
                }
                int key = (int)row.Tag;
                return Tuple.Create(rows.GetEmbeddedControl(5, key).Text, ((ProgressBar)rows.GetEmbeddedControl(3, key)).Value);
            }));
        }

        private void WaitDone(params string[] names)
        {
            foreach (string name in names)
            {
                // Done means progress 100 and the status equal to donetip. Row is read afresh on
                // each poll and is null before the row exists.
                Assert.True(app.WaitFor(() => Row(name) != null && Row(name).Item2 == 100 && Row(name).Item1 == Say("donetip")), name + ": " + Row(name));
            }
        }

        /// <summary>
        /// Waits until the upload worker has ended its pass and cleared its queue: a file dropped
        /// while it ends is cleared with the queue and never sent.
        /// </summary>
        private void WaitUploadsEnded()
        {
            Assert.True(app.WaitFor(() => !app.Get<List<Common.FileCopy>>("CopyList").Any(c => c.TranType == "send")), "the upload worker did not end");
        }

        /// <summary>
        /// Selection and checkbox are set opposite. With select true the row is selected and its
        /// box cleared; with false the box is ticked and the row deselected. The pause tests use
        /// the first form; cancel and delete use the second.
        /// </summary>
        private void Tick(string name, bool select)
        {
            app.Form.Invoke((Action)(() =>
            {
                ListViewItem row = rows.Items.Cast<ListViewItem>().Last(r => r.SubItems[1].Text == name);
                row.Selected = select;
                ((CheckBox)rows.GetEmbeddedControl(0, (int)row.Tag)).Checked = !select;
            }));
        }

        private string LocalDir(params string[] files)
        {
            // Each call gets a new GUID folder whose last name is always "here". So file names can
            // repeat across tests.
            string dir = Path.Combine(box.Local, Guid.NewGuid().ToString("N"), "here");
            Directory.CreateDirectory(dir);
            foreach (string file in files)
            {
                // A file's size is its name length times 1000: "u2-longer.bin" (13 characters)
                // gets 13000 bytes.
                File.WriteAllBytes(Path.Combine(dir, file), BoxServer.Bytes(file.Length * 1000));
            }
            return dir;
        }

        /// <summary>Opens a local folder that holds a file in the local pane, which paste then copies into.</summary>
        private void OpenLocal(string local)
        {
            ListView files = app.Get<ListView>("FilesView");
            // The window's own start fills the location combo and shows the drive list first.
            Assert.True(app.WaitFor(() => app.Get<ComboBox>("comboList").Items.Count > 0), "the location combo stayed empty");
            // Fills the local pane with the parent folder, then selects and double-clicks "here",
            // so the app's own navigation opens it as a user would.
            app.Call("FillFilesView", files, Path.GetDirectoryName(local));
            Select(files, Path.GetFileName(local));
            app.Call("FilesView_DoubleClick", null, EventArgs.Empty);
            // Opening counts as done once the fill thread has ended and the path box shows the
            // folder.
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && app.Get<TextBox>("textBoxOnLocal").Text == local), "the local folder was not opened");
        }

        /// <summary>Copies the named files of the box pane and pastes them into the local pane's folder.</summary>
        private void Download(params string[] names)
        {
            // Copy in the box pane, then paste, which targets the folder OpenLocal opened.
            Select(net, names);
            app.Call("NettoolStripCopy_Click", null, EventArgs.Empty);
            app.Call("toolStripStick_Click", null, EventArgs.Empty);
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] target, int size);

        /// <summary>Whether this process holds the file open: one of its descriptors names it (deleted or not).</summary>
        private static bool HeldOpen(string path)
        {
            byte[] target = new byte[4096];
            // Each /proc/self/fd entry links to the file that descriptor has open. readlink gives
            // the target without a terminator, so only length bytes are decoded, and a failed read
            // (-1) counts as no match. StartsWith also matches a deleted file, which Linux shows
            // as the path plus " (deleted)".
            return Directory.GetFiles("/proc/self/fd").Any(fd =>
            {
                int length = readlink(fd, target, target.Length);
                return length > 0 && System.Text.Encoding.UTF8.GetString(target, 0, length).StartsWith(path);
            });
        }

        /// <summary>Drops local files onto the box pane, as a drag from the local pane does.</summary>
        private void DropOnBox(params string[] paths)
        {
            // Builds the data a drag from the local pane carries: ListViewItems whose Tag is the
            // full path, under the format name shown.
            ListViewItem[] dragged = paths.Select(p => new ListViewItem(Path.GetFileName(p)) { Tag = p }).ToArray();
            DataObject data = new DataObject("System.Windows.Forms.ListViewItem()", dragged);
            app.Call("View_DragDrop", net, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        [Fact]
        public void BoxButtonListsTheRootFoldersFirst()
        {
            Connect();

            // The path box shows the share form of the box root. Item 6 comes after the six
            // folders and is a.txt; its Tag is a WebdavFileInfo with the item's HTTP address.
            Assert.Equal(@"\\127.0.0.1", app.Get<TextBox>("textBoxOnNet").Text);
            Assert.Equal("http://127.0.0.1/a.txt", ((Model.WebdavFileInfo)app.Form.Invoke((Func<object>)(() => net.Items[6].Tag))).Href);
        }

        [Fact]
        public void StoppedBoxLeavesThePaneEmpty()
        {
            box.Stop();
            try
            {
                app.Call("PBWifi_Click", null, EventArgs.Empty);
                // With the server stopped the listing fails. The status label going empty marks
                // the end of the attempt, with a long two-minute limit for a failing connection.
                Assert.True(app.WaitFor(() => app.Get<Label>("labStatus").Text == "", 120000));
                Assert.Empty(Names());
            }
            finally
            {
                // Restarted in finally, so later tests find the server even when an assert above
                // fails.
                box.Start();
            }
        }

        [Fact]
        public void DoubleClickBackRefreshAndPathComboBrowse()
        {
            Connect();
            Into("browse", "inner");
            Into("inner", "deep.txt");

            File.WriteAllText(Path.Combine(box.Dir, "browse/inner/new.txt"), "new");
            // The menu's Opening handler runs before refresh is clicked, as a real right-click
            // would run it.
            app.Call("MenuStriptNet_Opening", null, new System.ComponentModel.CancelEventArgs());
            app.Form.Invoke((Action)(() => app.Get<ToolStripMenuItem>("NettoolStripReflash").PerformClick()));
            WaitForNames("deep.txt", "new.txt");

            // Index 0 of the path combo is "browse" here, one level below the root, so choosing it
            // jumps back there.
            app.Form.Invoke((Action)(() => app.Get<ComboBox>("ComboNetList").SelectedIndex = 0));
            WaitForNames("inner");
            Assert.Equal("http://127.0.0.1/browse", app.Get<string>("WebdavCurrentHref"));

            app.Call("PBNetBack_Click", null, EventArgs.Empty);
            WaitForNames("browse", "down", "edit", "more", "rows", "up", "a.txt");
        }

        [Fact]
        public void NewFolderRenameAndDeleteChangeTheBoxFolder()
        {
            Connect();
            Into("edit", "gone dir", "b.txt", "gone.txt");
            string edit = Path.Combine(box.Dir, "edit");

            app.Call("NettoolStripCreate_Click", null, EventArgs.Empty);
            TypeName("made");
            Assert.True(Directory.Exists(Path.Combine(edit, "made")));

            // Each round renames b.txt to c1, c2 or c3, moves it back on disk without the app
            // knowing, then refreshes. So every round starts from the same listing and tests a
            // repeated rename.
            for (int i = 1; i <= 3; i++)
            {
                WaitForNames("gone dir", "made", "b.txt", "gone.txt");
                Select(net, "b.txt");
                app.Call("NettoolStripRename_Click", null, EventArgs.Empty);
                TypeName("c" + i + ".txt");
                Assert.True(File.Exists(Path.Combine(edit, "c" + i + ".txt")));
                File.Move(Path.Combine(edit, "c" + i + ".txt"), Path.Combine(edit, "b.txt"));
                app.Call("PBNetFalsh_Click", null, EventArgs.Empty);
            }

            WaitForNames("gone dir", "made", "b.txt", "gone.txt");
            Select(net, "gone dir", "gone.txt");
            // Presses Yes on the delete confirmation; a folder and a file are deleted in one
            // action.
            Task<string> said = Answer("Yes");
            app.Call("NettoolStripDel_Click", null, EventArgs.Empty);
            Assert.Equal(Say("deltip"), said.Result);
            WaitForNames("made", "b.txt");
            // The order of directory entries on disk isn't fixed, so the names are sorted before
            // comparing.
            Assert.Equal(new[] { "b.txt", "made" }, Directory.GetFileSystemEntries(edit).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void RefusedNamesAndTopLevelChangesGetTheirMessages()
        {
            Connect();
            Into("edit", "gone dir", "b.txt", "gone.txt");
            Select(net, "b.txt");
            app.Call("NettoolStripRename_Click", null, EventArgs.Empty);
            Task<string> said = Answer("OK");
            // Renaming onto an existing name is refused with renameerror, and b.txt stays as it
            // was.
            TypeName("gone.txt");
            Assert.Equal(Say("renameerror"), said.Result);
            Assert.True(File.Exists(Path.Combine(box.Dir, "edit/b.txt")));

            Connect();
            // At the root, create, delete and paste are each refused with their own message. Every
            // job gets fresh clipboard text and a fresh answer task.
            foreach (string[] job in new[] { new[] { "NettoolStripCreate_Click", "topcantcreate" }, new[] { "NettoolStripDel_Click", "ndeltip" }, new[] { "NettoolStripSrick_Click", "cantstick" } })
            {
                app.Form.Invoke((Action)(() => Clipboard.SetText("/x")));
                said = Answer("OK");
                app.Call(job[0], null, EventArgs.Empty);
                Assert.Equal(Say(job[1]), said.Result);
            }
        }

        [Fact]
        public void DroppedLocalFilesUploadWithRows()
        {
            // The two files get 6000 and 13000 bytes.
            string local = LocalDir("u1.txt", "u2-longer.bin");
            Connect();
            Into("up");

            DropOnBox(Path.Combine(local, "u1.txt"), Path.Combine(local, "u2-longer.bin"));

            foreach (string name in new[] { "u1.txt", "u2-longer.bin" })
            {
                WaitDone(name);
                // Checks the bytes on the server's disk, not only the row status.
                Assert.Equal(File.ReadAllBytes(Path.Combine(local, name)), File.ReadAllBytes(Path.Combine(box.Dir, "up", name)));
            }
            WaitForNames("u1.txt", "u2-longer.bin");
        }

        [Fact]
        public void CopiedBoxFilesDownloadAndSameNameAsks()
        {
            string local = LocalDir("a.txt");
            OpenLocal(local);
            Connect();
            Into("down", "a.txt", "d.bin");

            // a.txt already exists locally, so paste asks, and the dialog text names the file. The
            // rename answer puts a(1).txt beside it; d.bin has no clash.
            Task<string> said = Answer(Say("ReName"));
            Download("a.txt", "d.bin");
            Assert.Contains("a.txt", said.Result);
            foreach (string name in new[] { "a(1).txt", "d.bin" })
            {
                WaitDone(name);
                Assert.Equal(File.ReadAllBytes(Path.Combine(box.Dir, "down", name.Replace("(1)", ""))), File.ReadAllBytes(Path.Combine(local, name)));
            }

            // The second copy of a.txt is answered with overwrite, so the local a.txt takes the
            // box's content; Row reads the newest a.txt row.
            said = Answer(Say("OverWrite"));
            Download("a.txt");
            Assert.True(app.WaitFor(() => Row("a.txt") != null && Row("a.txt").Item1 == Say("donetip")), "a.txt: " + Row("a.txt"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(box.Dir, "down/a.txt")), File.ReadAllBytes(Path.Combine(local, "a.txt")));
        }

        [Fact]
        public void DownloadOntoALongerLocalFileLeavesOnlyTheBoxsBytes()
        {
            string local = LocalDir("here.txt");
            OpenLocal(local);
            string folder = IntoNew();
            // The 20 MB file keeps the first download busy long enough for z.txt to be created
            // locally before its own turn.
            File.WriteAllBytes(Path.Combine(folder, "a-first.bin"), BoxServer.Bytes(20000000));
            File.WriteAllText(Path.Combine(folder, "z.txt"), "new");
            app.Call("PBNetFalsh_Click", null, EventArgs.Empty);
            WaitForNames("a-first.bin", "z.txt");

            Download("a-first.bin", "z.txt");
            // Made while the first file downloads, after paste found no file of that name.
            File.WriteAllText(Path.Combine(local, "z.txt"), "an older and longer file");
            WaitDone("a-first.bin", "z.txt");
            // The 3-byte box file must replace the 24-byte local one completely, leaving no tail
            // of the longer file.
            Assert.Equal("new", File.ReadAllText(Path.Combine(local, "z.txt")));
        }

        [Fact]
        public void TransfersCutOffByTheBoxAreCancelledAndLetGoOfTheirLocalFiles()
        {
            string local = LocalDir();
            // 60 MB in each direction keeps both transfers running long enough to stop the server
            // mid-transfer.
            File.WriteAllBytes(Path.Combine(local, "up.bin"), BoxServer.Bytes(60000000));
            OpenLocal(local);
            string folder = IntoNew();
            File.Copy(Path.Combine(local, "up.bin"), Path.Combine(folder, "down.bin"));
            app.Call("PBNetFalsh_Click", null, EventArgs.Empty);
            WaitForNames("down.bin");
            Download("down.bin");
            DropOnBox(Path.Combine(local, "up.bin"));
            // Both rows must show progress, so both transfers are under way before the server
            // goes.
            Assert.True(app.WaitFor(() => Row("up.bin") != null && Row("up.bin").Item2 > 0 && Row("down.bin").Item2 > 0), "the transfers did not start");

            box.Stop();
            try
            {
                // Looked at as soon as the rows say so: a stream left open is closed by the next
                // garbage collection, a fraction of a second later.
                foreach (string name in new[] { "up.bin", "down.bin" })
                {
                    Assert.True(SpinWait.SpinUntil(() => Row(name).Item1 == Say("canceltip"), 60000), name + ": " + Row(name));
                    Assert.False(HeldOpen(Path.Combine(local, name)), name + " is still open");
                }
                // The cancelled download leaves no partial file behind.
                Assert.False(File.Exists(Path.Combine(local, "down.bin")));
            }
            finally
            {
                box.Start();
            }
        }

        [Fact]
        public void PasteOfAFileListWithAMissingFileQueuesNone()
        {
            string local = LocalDir("kept.txt", "later.txt");
            string folder = IntoNew();
            // Two paths joined by '|', the second of which doesn't exist; paste must refuse the
            // whole list with copyfirsttip.
            app.Form.Invoke((Action)(() => Clipboard.SetText(Path.Combine(local, "kept.txt") + "|" + Path.Combine(local, "gone.txt"))));
            Task<string> said = Answer("OK");
            app.Call("NettoolStripSrick_Click", null, EventArgs.Empty);
            Assert.Equal(Say("copyfirsttip"), said.Result);

            // A later drop still goes through. Once the worker has ended, kept.txt must still be
            // absent, showing the refused paste queued nothing.
            DropOnBox(Path.Combine(local, "later.txt"));
            WaitDone("later.txt");
            WaitUploadsEnded();
            Assert.False(File.Exists(Path.Combine(folder, "kept.txt")));
        }
        [Fact]
        public void TransferRowsPauseContinueCancelDeleteAndCheckAll()
        {
            string local = LocalDir();
            File.WriteAllBytes(Path.Combine(local, "slow.bin"), BoxServer.Bytes(60000000));
            File.Copy(Path.Combine(local, "slow.bin"), Path.Combine(local, "stop.bin"));
            Connect();
            Into("rows");
            DropOnBox(Path.Combine(local, "slow.bin"), Path.Combine(local, "stop.bin"));

            Assert.True(app.WaitFor(() => Row("slow.bin").Item2 > 0));
            // Pause acts on slow.bin set up as selected. Two reads 1.5 seconds apart must match
            // and stay below 100, which shows the upload stopped rather than finished.
            Tick("slow.bin", true);
            app.Call("TrantoolStripPuss_Click", null, EventArgs.Empty);
            Thread.Sleep(1000);
            int paused = Row("slow.bin").Item2;
            Thread.Sleep(1500);
            Assert.Equal(paused, Row("slow.bin").Item2);
            Assert.True(paused < 100);
            app.Call("TrantoolStripContinue_Click", null, EventArgs.Empty);
            // After continue, slow.bin must finish and stop.bin, the second dropped file, must
            // have started.
            Assert.True(app.WaitFor(() => Row("slow.bin").Item1 == Say("donetip") && Row("stop.bin").Item2 > 0, 120000));

            Tick("stop.bin", false);
            app.Call("TrantoolStripCancel_Click", null, EventArgs.Empty);
            // The status is read straight after the call with no wait, so cancel must mark the row
            // at once. The partial stop.bin must be gone from the box.
            Assert.Equal(Say("canceltip"), Row("stop.bin").Item1);
            WaitForNames("slow.bin");
            Assert.False(File.Exists(Path.Combine(box.Dir, "rows/stop.bin")));
            Assert.True(File.ReadAllBytes(Path.Combine(local, "slow.bin")).SequenceEqual(File.ReadAllBytes(Path.Combine(box.Dir, "rows/slow.bin"))));

            // Ticking select-all must tick every row's checkbox; delete then removes all rows.
            app.Form.Invoke((Action)(() => app.Get<CheckBox>("cbTranAllselect").Checked = true));
            Assert.True((bool)app.Form.Invoke((Func<bool>)(() => rows.Items.Cast<ListViewItem>().All(r => ((CheckBox)rows.GetEmbeddedControl(0, (int)r.Tag)).Checked))));
            app.Call("TrantoolStripDel_Click", null, EventArgs.Empty);
            Assert.Equal(0, (int)app.Form.Invoke((Func<int>)(() => rows.Items.Count)));

            // With no rows left, cancel has nothing chosen and answers with selecttip.
            Task<string> said = Answer("OK");
            app.Call("TrantoolStripCancel_Click", null, EventArgs.Empty);
            Assert.Equal(Say("selecttip"), said.Result);
        }

        [Fact]
        public void TickingOneTransferRowTicksOnlyIt()
        {
            string local = LocalDir("t1.txt", "t2.txt", "t3.txt");
            IntoNew();
            DropOnBox(Path.Combine(local, "t1.txt"), Path.Combine(local, "t2.txt"), Path.Combine(local, "t3.txt"));
            WaitDone("t1.txt", "t2.txt", "t3.txt");

            // Clicks the t2.txt row's checkbox. One of three ticked leaves select-all
            // indeterminate, and delete removes only that row.
            app.Form.Invoke((Action)(() => MainFormFixture.Click(rows.GetEmbeddedControl(0, (int)rows.Items.Cast<ListViewItem>().Last(r => r.SubItems[1].Text == "t2.txt").Tag))));
            Assert.Equal(CheckState.Indeterminate, app.Get<CheckBox>("cbTranAllselect").CheckState);
            app.Call("TrantoolStripDel_Click", null, EventArgs.Empty);
            Assert.Null(Row("t2.txt"));
            Assert.NotNull(Row("t1.txt"));
            Assert.NotNull(Row("t3.txt"));
        }

        [Fact]
        public void RowAddedAfterADeleteGetsAKeyOfItsOwn()
        {
            string local = LocalDir("k1.txt", "k2.txt", "k3.txt");
            IntoNew();
            DropOnBox(Path.Combine(local, "k1.txt"), Path.Combine(local, "k2.txt"));
            WaitDone("k1.txt", "k2.txt");
            Tick("k1.txt", false);
            app.Call("TrantoolStripDel_Click", null, EventArgs.Empty);
            WaitUploadsEnded();
            DropOnBox(Path.Combine(local, "k3.txt"));
            WaitDone("k3.txt");

            // Row keys in Tag must stay distinct after a delete and a new row, since Row and Tick
            // look up embedded controls by key.
            int[] keys = (int[])app.Form.Invoke((Func<int[]>)(() => rows.Items.Cast<ListViewItem>().Select(r => (int)r.Tag).ToArray()));
            Assert.Equal(keys.Length, keys.Distinct().Count());
        }

        [Fact]
        public void CancelOfAPausedUploadFreesTheQueue()
        {
            string local = LocalDir("q.txt");
            File.WriteAllBytes(Path.Combine(local, "p.bin"), BoxServer.Bytes(60000000));
            string folder = IntoNew();
            DropOnBox(Path.Combine(local, "p.bin"));
            Assert.True(app.WaitFor(() => Row("p.bin").Item2 > 0));
            // The row is set up for pause, then for cancel, in the same way as the rows test.
            Tick("p.bin", true);
            app.Call("TrantoolStripPuss_Click", null, EventArgs.Empty);
            Tick("p.bin", false);
            app.Call("TrantoolStripCancel_Click", null, EventArgs.Empty);
            WaitUploadsEnded();

            DropOnBox(Path.Combine(local, "q.txt"));
            WaitDone("q.txt");
            // q.txt finishing shows the queue moved on, and the partial p.bin must be gone.
            Assert.False(File.Exists(Path.Combine(folder, "p.bin")));
        }

        [Fact]
        public void CopyOrDropOfOnlyFoldersAsksToCopyFirst()
        {
            string local = LocalDir();
            Directory.CreateDirectory(Path.Combine(local, "folder"));
            ListView files = app.Get<ListView>("FilesView");
            app.Call("FillFilesView", files, local);
            // The local pane holds only the folder. Copy-and-paste and a drop of it on the box
            // must both ask to copy files first.
            Assert.True(app.WaitFor(() => files.Items.Count == 1 && files.Items[0].Text == "folder"));
            Select(files, "folder");
            app.Call("toolStripCopy_Click", null, EventArgs.Empty);
            Connect();
            Task<string> said = Answer("OK");
            app.Call("NettoolStripSrick_Click", null, EventArgs.Empty);
            Assert.Equal(Say("copyfirsttip"), said.Result);

            said = Answer("OK");
            DropOnBox(Path.Combine(local, "folder"));
            Assert.Equal(Say("copyfirsttip"), said.Result);
        }
    }
}
