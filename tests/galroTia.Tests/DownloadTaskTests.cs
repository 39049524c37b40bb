/*
 * Checks the download-task windows end to end against a local task service and a local web server
 * that serves generated files. TaskServiceFixture starts both Python processes once per test class
 * and removes them and their folders afterwards. Each test drives the real MainForm, AddTask and
 * DownloadTask on the form's thread, through reflection where members are private. It then polls
 * with WaitFor until the box's state shows up in the lists, labels, files or size tables. The
 * tests share one box, so tasks added by one test can still be listed while another runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using galroTia.Common;
using galroTia.Model;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// Runs the stand-in box's task service (stubs/box/taskservice.py) on 127.0.0.1:7888 over a temp
    /// folder, and "python3 -m http.server" on a free port over another one that holds the files to
    /// download; kills both at the end.
    /// </summary>
    public class TaskServiceFixture : IDisposable
    {
        /// <summary>
        /// Both processes are kept so that Dispose can kill them; either stays null if the
        /// constructor throws before starting it.
        /// </summary>
        private readonly Process service;
        private readonly Process web;

        public string BoxDir { get; }
        public string WebDir { get; }
        public string WebRoot { get; }

        public TaskServiceFixture()
        {
            // A fresh GUID in each folder name keeps parallel or leftover runs from sharing files.
            BoxDir = Path.Combine(Path.GetTempPath(), "galroTia-box-" + Guid.NewGuid().ToString("N"));
            WebDir = Path.Combine(Path.GetTempPath(), "galroTia-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BoxDir);
            Directory.CreateDirectory(WebDir);
            // The fixed seed makes the generated files the same on every run, and the tests
            // compare downloaded bytes against them.
            Random random = new Random(7);
            // The three sizes give one download that finishes quickly, one that runs long enough
            // to watch its progress, and one that lasts long enough to pause and restart.
            foreach (var file in new[] { ("small.bin", 600000), ("big.bin", 2500000), ("huge.bin", 10000000) })
            {
                byte[] data = new byte[file.Item2];
                random.NextBytes(data);
                File.WriteAllBytes(Path.Combine(WebDir, file.Item1), data);
            }
            // Climbs from the test binaries' folder toward the root until a folder holds
            // stubs/box/taskservice.py, so the script is found wherever the build output sits.
            string script = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(script, "stubs", "box", "taskservice.py")))
            {
                script = Path.GetDirectoryName(script.TrimEnd('/'));
            }
            // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
            // that http.server can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WebRoot = "http://127.0.0.1:" + port + "/";
            // The task service is waited for on the fixed port 7888, while the web server uses the
            // port picked above.
            service = Start("\"" + Path.Combine(script, "stubs", "box", "taskservice.py") + "\" \"" + BoxDir + "\"", 7888);
            web = Start("-m http.server " + port + " --bind 127.0.0.1 --directory \"" + WebDir + "\"", port);
        }

        private Process Start(string arguments, int port)
        {
            // Every process runs python3 with the given arguments and no shell.
            ProcessStartInfo info = new ProcessStartInfo("python3", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            Process process = Process.Start(info);
            // Both outputs are redirected and read asynchronously, so the child never blocks
            // writing to a full pipe.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls the port up to 150 times, 100 ms apart, which is about 15 seconds; the first
            // connection that succeeds means the server is listening, and the process is returned.
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return process;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("python3 " + arguments + " did not answer on port " + port);
        }

        /// <summary>
        /// Kills whichever process is still running and waits up to 5 seconds for each one to exit,
        /// then deletes both folders. Any error from the deletes is ignored, so a locked file
        /// cannot fail the test run.
        /// </summary>
        public void Dispose()
        {
            foreach (Process process in new[] { service, web })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            try
            {
                Directory.Delete(BoxDir, true);
                Directory.Delete(WebDir, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The "MainForm" collection shares one MainFormFixture with the other UI tests, and xUnit
    /// never runs tests of one collection at the same time.
    /// </summary>
    [Collection("MainForm")]
    public class DownloadTaskTests : IClassFixture<TaskServiceFixture>
    {
        private readonly MainFormFixture app;
        private readonly TaskServiceFixture box;

        /// <summary>
        /// Each test needs the box's download folder, so construction blocks until the main form
        /// has received it and fails if it never arrives.
        /// </summary>
        public DownloadTaskTests(MainFormFixture app, TaskServiceFixture box)
        {
            this.app = app;
            this.box = box;
            Assert.True(app.WaitFor(() => app.Form.DownloadSavingPath != ""), "the main window never got the box's download folder");
        }

        /// <summary>
        /// Reads an instance field, public or not, by name. An unknown name makes GetField return
        /// null, so the call throws instead of returning a default.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Invokes an instance method, public or not, by name and passes the arguments on; the
        /// method's own exception comes back wrapped in a TargetInvocationException.
        /// </summary>
        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Control.Invoke runs the action on the form's thread and waits for it to finish, so
        /// anything the action shows must not be modal.
        /// </summary>
        private void Ui(Action action)
        {
            app.Form.Invoke(action);
        }

        /// <summary>Types the URL into a new AddTask and waits for the sniffed row and task.</summary>
        private AddTask Sniffed(string url)
        {
            // The dialog is created and shown on the form's thread so that its handle belongs to
            // that thread. Typing the URL afterwards is what starts the sniff.
            AddTask dialog = null;
            Ui(() =>
            {
                dialog = new AddTask("");
                dialog.Show(app.Form);
                Field<RichTextBox>(dialog, "RichTextPath").Text = url;
            });
            ListView list = Field<ListView>(dialog, "listTaskDetail");
            // A non-empty Outxml together with exactly one row means the sniff produced its task.
            Assert.True(app.WaitFor(() => list.Items.Count == 1 && dialog.Outxml != ""), "no task for " + url);
            return dialog;
        }

        /// <summary>Ends the label edit of the sniffed row with the name, as Enter does.</summary>
        private void Rename(AddTask dialog, string name)
        {
            ListView list = Field<ListView>(dialog, "listTaskDetail");
            // The row is selected first because the handler is called directly, without the
            // ListView's own label-edit flow.
            list.Items[0].Selected = true;
            Call(dialog, "listTaskDetail_AfterLabelEdit", list, new LabelEditEventArgs(0, name));
        }

        /// <summary>Sniffs the URL in a new AddTask, renames the row and clicks Download now.</summary>
        private ListViewItem AddTask(string url, string name, Action beforeConfirm = null)
        {
            AddTask dialog = Sniffed(url);
            ListViewItem row = null;
            Ui(() =>
            {
                // A clone keeps the sniffed texts, because Rename changes the row that stays in
                // the list.
                row = (ListViewItem)Field<ListView>(dialog, "listTaskDetail").Items[0].Clone();
                Rename(dialog, name);
            });
            // Runs on the test thread between the rename and the click, so a test can change the
            // web folder after the sniff and before the box fetches.
            beforeConfirm?.Invoke();
            Ui(() => Call(dialog, "pb_confirm_Click", null, EventArgs.Empty));
            return row;
        }

        /// <summary>
        /// Runs the action while the thread pool starts no work item queued in it: its limit is lowered
        /// and every thread it has that comes free takes one of the waiting items queued first.
        /// </summary>
        private static void WithPoolHeld(Action action)
        {
            // Saves the current limits so that the finally block can restore the maximum.
            ThreadPool.GetMaxThreads(out int workers, out int ports);
            ThreadPool.GetMinThreads(out int minWorkers, out int minPorts);
            ManualResetEvent gate = new ManualResetEvent(false);
            // SetMaxThreads refuses a value below the processor count or the current minimum, so
            // the lower limit is the larger of the two; the Assert fails the test if it is still
            // refused.
            Assert.True(ThreadPool.SetMaxThreads(Math.Max(Environment.ProcessorCount, minWorkers), ports));
            // The 64 blocked work items occupy every worker the lowered limit allows. Items queued
            // by the action therefore wait behind them until the gate opens.
            for (int i = 0; i < 64; i++)
            {
                ThreadPool.QueueUserWorkItem(_ => gate.WaitOne());
            }
            try
            {
                action();
            }
            finally
            {
                // Opening the gate lets the blocked items finish; the action's own items start
                // only after that.
                gate.Set();
                ThreadPool.SetMaxThreads(workers, ports);
            }
        }

        private DownloadTask OpenTaskList()
        {
            DownloadTask dialog = null;
            Ui(() =>
            {
                dialog = new DownloadTask();
                dialog.Show();
            });
            return dialog;
        }

        private static ListViewItem Row(ListView list, string name)
        {
            // Rows are matched on the Filename of the DownloadClass in their Tag, not on their
            // text; the result is null when no row matches.
            return list.Items.Cast<ListViewItem>().FirstOrDefault(i => ((DownloadClass)i.Tag).Filename == name);
        }

        private static int BarWidth(DownloadTask dialog, ListViewItem row)
        {
            // The progress bar is the control embedded in column 3 at the row's CurrControlIndex,
            // and pb_up is its filled part.
            TelroliaProcessBar bar = (TelroliaProcessBar)dialog.listDownloading.GetEmbeddedControl(3, ((DownloadClass)row.Tag).CurrControlIndex);
            return bar.pb_up.Width;
        }

        [Fact]
        public void AddTaskSniffsRenamesAndTheBoxDownloadsIt()
        {
            Ui(() => app.Form.NewTask(false));

            ListViewItem sniffed = AddTask(box.WebRoot + "small.bin", "renamed.bin");

            // The sniffed row holds the original name, the extension and the size as
            // UrlSniffer.GetSize formats 600000 bytes; the rename does not change the clone.
            Assert.Equal(new[] { "small.bin", "bin", UrlSniffer.GetSize(600000) }, sniffed.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            PictureBox badge = app.Get<PictureBox>("pb_downadd");
            Assert.True(app.WaitFor(() => badge.Visible), "no new-task badge");
            string saved = Path.Combine(box.BoxDir, "download", "renamed.bin");
            // The file must appear under the box's download folder with the new name and its full
            // length within 30 seconds; the bytes are compared after that.
            Assert.True(app.WaitFor(() => File.Exists(saved) && new FileInfo(saved).Length == 600000, 30000), "the box did not download it");
            Assert.Equal(File.ReadAllBytes(Path.Combine(box.WebDir, "small.bin")), File.ReadAllBytes(saved));
        }

        [Fact]
        public void Message1027OpensAddTaskWithTheTempIELink()
        {
            ConfigHelper config = new ConfigHelper();
            // The link goes into the TempIE setting, which the handler for message 1027 reads; the
            // finally block empties it again for the other tests.
            config.WriteAppSetting("SoftwareConfig", "TempIE", box.WebRoot + "small.bin");
            try
            {
                MethodInfo defWndProc = typeof(MainForm).GetMethod("DefWndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                // BeginInvoke posts the call without waiting, so the test thread can go on polling
                // while the form's thread handles the message and opens AddTask.
                app.Form.BeginInvoke((Action)(() => defWndProc.Invoke(app.Form, new object[] { Message.Create(app.Form.Handle, 1027, IntPtr.Zero, IntPtr.Zero) })));
                AddTask dialog = null;
                Assert.True(app.WaitFor(() => (dialog = Application.OpenForms.OfType<AddTask>().FirstOrDefault()) != null), "no AddTask");
                ListView list = Field<ListView>(dialog, "listTaskDetail");
                Assert.True(app.WaitFor(() => list.Items.Count == 1 && list.Items[0].Text == "small.bin"), "the link was not sniffed");
                Assert.Equal(box.WebRoot + "small.bin", Field<RichTextBox>(dialog, "RichTextPath").Text);
                Ui(() => dialog.Close());
            }
            finally
            {
                config.WriteAppSetting("SoftwareConfig", "TempIE", "");
            }
        }

        [Fact]
        public void TaskListShowsProgressToTheEndThenTheFinishedTabDeletesIt()
        {
            AddTask(box.WebRoot + "big.bin", "listed.bin");
            DownloadTask dialog = OpenTaskList();
            try
            {
                // The row leaves the downloading list once it is done, so any poll that sees a
                // 200-pixel bar is remembered with |=; a single check at the end would miss it.
                bool full = false;
                Assert.True(app.WaitFor(() =>
                {
                    ListViewItem row = Row(dialog.listDownloading, "listed.bin");
                    full |= row != null && BarWidth(dialog, row) == 200;
                    return Row(Field<ListView>(dialog, "listDownloaded"), "listed.bin") != null;
                }, 60000), "the task never reached the finished tab");
                Assert.True(full, "the progress bar never reached 100%");

                ListView downloaded = Field<ListView>(dialog, "listDownloaded");
                Ui(() =>
                {
                    // DeleteSelectedDownedTask acts on checked rows of the finished tab, not on
                    // selected ones.
                    Row(downloaded, "listed.bin").Checked = true;
                    Call(dialog, "DeleteSelectedDownedTask");
                });
                Assert.True(app.WaitFor(() => Row(downloaded, "listed.bin") == null), "the finished task was not deleted");
            }
            finally
            {
                Ui(() => dialog.Close());
            }
        }

        [Fact]
        public void DoubleClickPausesAndRestartsAndTheMenuDeletes()
        {
            AddTask(box.WebRoot + "huge.bin", "paused.bin");
            AddTask(box.WebRoot + "big.bin", "deleted.bin");
            AddTask(box.WebRoot + "big.bin", "deleted2.bin");
            DownloadTask dialog = OpenTaskList();
            try
            {
                ListView list = dialog.listDownloading;
                Func<string, string> state = name => Row(list, name) == null ? null : ((DownloadClass)Row(list, name).Tag).Status;
                Action<string> doubleClick = name => Ui(() =>
                {
                    Row(list, name).Selected = true;
                    Call(dialog, "listDownloading_DoubleClick", list, EventArgs.Empty);
                });

                // paused.bin must reach status "3" while the two others show "1", so that both
                // deletes hit queued tasks.
                Assert.True(app.WaitFor(() => state("paused.bin") == "3" && state("deleted.bin") == "1" && state("deleted2.bin") == "1", 60000), "paused.bin never started");
                // The delete requests start only once the loop over the rows has ended, as when the
                // thread pool is slow to start them. Both tasks wait behind paused.bin meanwhile.
                WithPoolHeld(() => Ui(() =>
                {
                    Row(list, "deleted.bin").Selected = true;
                    Row(list, "deleted2.bin").Selected = true;
                    Call(dialog, "DeleteSelectedTask");
                    // The selection is cleared before the held work items run, so they can only
                    // act on the rows chosen when DeleteSelectedTask ran.
                    list.SelectedItems.Clear();
                }));
                // paused.bin must survive, which shows that the delayed requests did not touch the
                // row still running.
                Assert.True(app.WaitFor(() => state("deleted.bin") == null && state("deleted2.bin") == null && state("paused.bin") != null), "the box did not delete them");

                doubleClick("paused.bin");
                // The first double-click must bring the status to "2" and the second back to "3".
                Assert.True(app.WaitFor(() => state("paused.bin") == "2"), "the box did not pause it");
                doubleClick("paused.bin");
                Assert.True(app.WaitFor(() => state("paused.bin") == "3"), "the box did not restart it");
                // paused.bin is still selected from the last double-click, so this deletes it.
                Ui(() => Call(dialog, "DeleteSelectedTask"));
                Assert.True(app.WaitFor(() => state("paused.bin") == null), "the box did not delete it");
            }
            finally
            {
                Ui(() => dialog.Close());
            }
        }

        [Fact]
        public void MainWindowBarShowsNameTimeSpeedAndProgress()
        {
            AddTask(box.WebRoot + "big.bin", "bar.bin");
            Label state = app.Get<Label>("lab_TotalState");
            Label speed = app.Get<Label>("lab_TotalSpeed");
            TelroliaProcessBar bar = app.Get<TelroliaProcessBar>("TelroliaBarTotal");

            // The state text starts with the task name in brackets followed by the remaining-time
            // prefix. A width strictly between 0 and 200 means the bar is seen partly filled while
            // the task runs.
            Assert.True(app.WaitFor(() => state.Text.StartsWith("[bar.bin]正在下载，剩余时间") && speed.Text.EndsWith("/S")
                && bar.pb_up.Width > 0 && bar.pb_up.Width < 200, 60000), "the download bar did not show the running task");
        }

        [Fact]
        public void UrlTheBoxCannotFetchShowsTheTaskFailedWithItsMessage()
        {
            // The copy makes the URL answer during the sniff; beforeConfirm then deletes it, so
            // the box's fetch fails.
            File.Copy(Path.Combine(box.WebDir, "small.bin"), Path.Combine(box.WebDir, "gone.bin"));
            AddTask(box.WebRoot + "gone.bin", "gone.bin", () => File.Delete(Path.Combine(box.WebDir, "gone.bin")));
            DownloadTask dialog = OpenTaskList();
            try
            {
                // Column 2 of the row shows the text that Error_Config gives for the box's error.
                Assert.True(app.WaitFor(() => Row(dialog.listDownloading, "gone.bin")?.SubItems[2].Text == "DLTASK_CURLE_HTTP_RETURNED_ERROR", 60000),
                    "the failed task did not show its message");
            }
            finally
            {
                Ui(() => dialog.Close());
            }
        }

        [Fact]
        public void RenameThatChangesTheExtensionLeavesTheTaskName()
        {
            AddTask dialog = Sniffed(box.WebRoot + "small.bin");
            // BeginInvoke is used because a refused rename shows a modal message, which would
            // block Control.Invoke until it closes.
            app.Form.BeginInvoke((Action)(() => Rename(dialog, "refused.txt")));
            Form message = null;
            // The message form is found by its type name among the open forms.
            Assert.True(app.WaitFor(() => (message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null), "no message");
            Ui(() => message.Close());
            // Waiting until the message has closed makes sure the rename handler has returned
            // before Outxml is checked.
            Assert.True(app.WaitFor(() => Application.OpenForms.Cast<Form>().All(f => f != message)));
            Assert.Contains("<FILENAME>small.bin</FILENAME>", dialog.Outxml);
            Ui(() => dialog.Close());
        }

        [Fact]
        public void NameWithoutADotIsRenamed()
        {
            // Overwriting lets the copy succeed when an earlier run left the file behind.
            File.Copy(Path.Combine(box.WebDir, "small.bin"), Path.Combine(box.WebDir, "nodot"), true);
            AddTask dialog = Sniffed(box.WebRoot + "nodot");
            Ui(() => Rename(dialog, "named"));
            Assert.Contains("<FILENAME>named</FILENAME>", dialog.Outxml);
            Ui(() => dialog.Close());
        }

        [Fact]
        public void EditedLinkDropsTheTaskOfTheOldOne()
        {
            AddTask dialog = Sniffed(box.WebRoot + "small.bin");
            Ui(() => Field<RichTextBox>(dialog, "RichTextPath").Text = box.WebRoot + "missing.bin");
            // There is nothing new to wait for, so a fixed second gives the dialog time to react
            // to the edit before the old task is expected to be gone.
            Thread.Sleep(1000);
            Assert.Equal("", dialog.Outxml);
            Ui(() => dialog.Close());
        }

        [Fact]
        public void ErrorTextIsReadFromTheProgramFolder()
        {
            string working = Directory.GetCurrentDirectory();
            // With the working folder moved to the temp folder, a lookup relative to it would not
            // find the error texts; the program folder must be used instead.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                Assert.Equal("DLTASK_CURLE_HTTP_RETURNED_ERROR", Error_Config.GetDLTask_Error(22));
            }
            finally
            {
                Directory.SetCurrentDirectory(working);
            }
        }

        [Fact]
        public void DeletedTasksLeaveTheMainWindowsSizeTablesWithTheTaskListClosed()
        {
            AddTask(box.WebRoot + "big.bin", "counted.bin");
            // Totalfile_size on the main form's SocketMethod must hold the running task before the
            // deletes, or the final check would pass trivially.
            Assert.True(app.WaitFor(() => app.Get<SocketClass.TaskSocket>("SocketMethod").Totalfile_size.Count > 0, 30000), "the running task was not counted");

            // Every unfinished task is deleted, those of other tests too.
            DownloadTask dialog = OpenTaskList();
            Assert.True(app.WaitFor(() => Row(dialog.listDownloading, "counted.bin") != null), "no row for the task");
            Ui(() =>
            {
                foreach (ListViewItem row in dialog.listDownloading.Items)
                {
                    row.Selected = true;
                }
                Call(dialog, "DeleteSelectedTask");
            });
            // An empty list shows that the box has dropped every task; closing the task list
            // afterwards checks that the size tables are emptied without it.
            Assert.True(app.WaitFor(() => dialog.listDownloading.Items.Count == 0, 30000), "the box did not delete the tasks");
            Ui(() => dialog.Close());
            Assert.True(app.WaitFor(() => app.Get<SocketClass.TaskSocket>("SocketMethod").Totalfile_size.Count == 0, 30000), "deleted tasks still count");
        }

        [Fact]
        public void AddTaskRefusesWhileTheBoxHasNotAnswered()
        {
            string path = app.Form.DownloadSavingPath;
            try
            {
                AddTask dialog = null;
                Ui(() =>
                {
                    dialog = new AddTask("");
                    dialog.Show(app.Form);
                });
                // Path requests queued at start can still answer late, so the path is cleared on the
                // form's thread just before the text is typed.
                app.Form.BeginInvoke((Action)(() =>
                {
                    // Clearing the path and typing in one posted call leaves no gap in which a
                    // late path answer could fill it again.
                    app.Form.DownloadSavingPath = "";
                    Field<RichTextBox>(dialog, "RichTextPath").Text = box.WebRoot + "small.bin";
                }));
                Form message = null;
                Assert.True(app.WaitFor(() => (message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")) != null), "no message");
                Ui(() => message.Close());
                // The second lets any sniff that still started finish, so that an empty list
                // afterwards shows that no row was added.
                Thread.Sleep(1000);
                Assert.True(app.WaitFor(() => Field<ListView>(dialog, "listTaskDetail").Items.Count == 0));
                Ui(() => dialog.Close());
            }
            finally
            {
                // The saved path is put back for the tests that follow, which need it set.
                app.Form.DownloadSavingPath = path;
            }
        }
    }
}
