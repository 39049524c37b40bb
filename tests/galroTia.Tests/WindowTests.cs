/*
 * Drives the shared MainForm's window chrome, dialogs, settings and registry entries through its
 * private handlers, and checks the exit path in a separate process. Handlers that open a dialog
 * modally do not return until it closes, so a Task started first waits for the dialog to appear in
 * Application.OpenForms and closes it on the form's thread. Settings tests read and write the
 * stored configuration through ConfigHelper and put the original values back in finally blocks.
 * ExitTests reruns its own test as a child process marked by an environment variable, because the
 * exit handler ends the process that calls it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using galroTia.Common;
using Microsoft.Win32;
using Xunit;

namespace galroTia.Tests
{
    [Collection("MainForm")]
    public class WindowTests
    {
        private readonly MainFormFixture app;
        private readonly MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);
        private readonly ConfigHelper config = new ConfigHelper();

        public WindowTests(MainFormFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void TitleDragsMaximiseRestoresAndCloseHidesToTheTray()
        {
            // The mouse events are at (10, 10) and the cursor at (300, 200), so the drag must put
            // the window at (290, 190), keeping the pressed point under the cursor.
            app.Form.Invoke((Action)(() => Cursor.Position = new Point(300, 200)));
            app.Call("panel1_MouseDown", null, left);
            app.Call("panel1_MouseMove", null, left);
            app.Call("panel1_MouseUp", null, left);
            Assert.True(app.WaitFor(() => app.Form.Location == new Point(290, 190)), "the title drag did not move the window");

            TableLayoutPanel body = app.Get<TableLayoutPanel>("tableLayoutPanel4");
            ListView transfers = app.Get<ListView>("TranListViewex");
            app.Call("PBwinbig_MouseUp", null, left);
            // The first press maximises, seen as the first column getting width; the second
            // restores it to zero and the transfer list to a width of 866.
            Assert.True(app.WaitFor(() => body.ColumnStyles[0].Width > 0), "maximise kept the normal layout");
            app.Call("PBwinbig_MouseUp", null, left);
            Assert.True(app.WaitFor(() => body.ColumnStyles[0].Width == 0 && transfers.Width == 866), "restore did not bring back the normal layout");

            app.Call("PBwinclose_MouseUp", null, left);
            Assert.True(app.WaitFor(() => !app.Form.Visible), "close did not hide the window");
            // A double-click on the tray icon must show the hidden window again.
            app.Call("HollnotifyIcon_MouseDoubleClick", null, left);
            Assert.True(app.WaitFor(() => app.Form.Visible), "the tray icon did not bring the window back");
        }

        [Fact]
        public void AboutOpensTheAboutDialog()
        {
            Task<string> closer = Task.Run(() => CloseWhenOpen<About>(dialog => dialog.Close()));
            app.Call("StriptAbout_Click", null, EventArgs.Empty);
            // Result waits for the closer, which returns the title the dialog had while open.
            Assert.Equal("galroTia", closer.Result);
        }

        [Fact]
        public void SettingsOkSavesTheFolderForReceivedFilesAndCancelLeavesIt()
        {
            // The stored value is kept so the finally block can restore it.
            string before = config.ReadAppSetting("SoftwareConfig", "FileSavingPath");
            string folder = System.IO.Path.GetTempPath() + "galroTia-received";
            try
            {
                // Cancel comes first, so an unchanged value shows that Cancel saved nothing.
                RunSettings(folder, "BtnConfigCancel");
                Assert.Equal(before, config.ReadAppSetting("SoftwareConfig", "FileSavingPath"));
                RunSettings(folder, "BtnConfigOK");
                Assert.Equal(folder, config.ReadAppSetting("SoftwareConfig", "FileSavingPath"));
                // The form's own field gets the folder with a trailing backslash added.
                Assert.Equal(folder + "\\", app.Get<string>("friendFileSavingPath"));
            }
            finally
            {
                RunSettings(before, "BtnConfigOK");
            }
        }

        [Fact]
        public void SettingsOkAppliesTheStoredStartupThroughAutoStartup()
        {
            try
            {
                // Startup is written first, then OK must apply it: 1 adds a Run entry holding the
                // program's path, and 0 removes it.
                config.WriteAppSetting("SoftwareConfig", "Startup", "1");
                RunSettings(null, "BtnConfigOK");
                Assert.Equal(Application.ExecutablePath, RunValue());
            }
            finally
            {
                config.WriteAppSetting("SoftwareConfig", "Startup", "0");
                RunSettings(null, "BtnConfigOK");
            }
            Assert.Null(RunValue());
        }

        [Fact]
        public void FileContextMenuEntryStartsTheGivenProgramWithTheQuotedFile()
        {
            SystemContextMenu menu = new SystemContextMenu();
            // A program path with spaces checks the quoting.
            menu.AddFileContextMenuItem("Send with galroTia", "/opt/other program/send.exe");
            try
            {
                // Both the program and %1 are quoted, so paths with spaces reach the program
                // whole.
                Assert.Equal("\"/opt/other program/send.exe\" \"%1\"", Registry.ClassesRoot.OpenSubKey(@"*\shell\Send with galroTia\command").GetValue(""));
            }
            finally
            {
                menu.DelFileContextMenuItem("Send with galroTia");
            }
        }

        [Fact]
        public void LinksHandTheirAddressToProcessStartWhichMonoCannotOpenHere()
        {
            // No URL opener works under Mono here: Process.Start throws and the handlers do not catch it.
            foreach (string link in new[] { "lab_bbs_Click", "lab_help_Click", "lab_shop_Click" })
            {
                // Calls through reflection wrap the thrown exception, so Innermost unwraps it down
                // to the original error.
                Assert.IsType<Win32Exception>(Innermost(Record.Exception(() => app.Call(link, null, EventArgs.Empty))));
            }
            Assert.IsType<Win32Exception>(Innermost(Record.Exception(() => app.Call("label3_MouseClick", null, left))));
        }

        /// <summary>Opens the settings dialog, puts folder in its path box (as its folder browser does) unless null, and presses button.</summary>
        private void RunSettings(string folder, string button)
        {
            // The closer starts before the handler, because the handler does not return until the
            // dialog closes.
            Task<string> closer = Task.Run(() => CloseWhenOpen<ConfigForm>(dialog =>
            {
                if (folder != null)
                {
                    Field<TextBox>(dialog, "textBoxPath").Text = folder;
                }
                Field<Button>(dialog, button).PerformClick();
            }));
            app.Call("StriptConfig_Click", null, EventArgs.Empty);
            // Wait rethrows any failure from the closer, such as the dialog never opening.
            closer.Wait();
        }

        /// <summary>Waits for the dialog a handler opened, runs close on the form's thread and returns the dialog's title.</summary>
        private string CloseWhenOpen<T>(Action<T> close) where T : Form
        {
            T dialog = null;
            // The assignment inside the lambda keeps the dialog that was found for use below.
            Assert.True(app.WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault()) != null), typeof(T).Name + " did not open");
            // Invoke runs on the form's thread, where the dialog's controls may be touched; the
            // title is read before close runs.
            return (string)app.Form.Invoke((Func<string>)(() =>
            {
                string title = dialog.Text;
                close(dialog);
                return title;
            }));
        }

        private static T Field<T>(object owner, string name)
        {
            // Reads a private instance field by name, since the dialog's controls are not public.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static object RunValue()
        {
            // GetValue gives null when the entry is missing, which the startup test relies on
            // after switching startup off.
            return Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").GetValue("galroTia");
        }

        private static Exception Innermost(Exception e)
        {
            while (e != null && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e;
        }
    }

    public class ExitTests
    {
        [Fact]
        public void ExitClearsInputFilesAndEndsTheProcess()
        {
            // Only the child process takes this branch, so the exit handler never runs in the main
            // test process.
            if (Environment.GetEnvironmentVariable("GALROTIA_EXIT_CHILD") == "1")
            {
                // In the child process: Exit must end it before the line after.
                MainForm form = new MainForm("");
                // If the handler returns, Assert.Fail fails the test, which gives the child a
                // nonzero exit code.
                typeof(MainForm).GetMethod("StriptExit_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Fail("Exit returned");
            }
            ConfigHelper config = new ConfigHelper();
            // InputFiles is filled before the child runs, so an empty value afterwards shows that
            // Exit cleared it.
            config.WriteNodeSetting("SoftwareConfig", "InputFiles", "/tmp/offered.txt");
            // The child runs only this test method under mono with the xUnit console runner, from
            // the test assembly's folder.
            ProcessStartInfo info = new ProcessStartInfo("mono", "xunit.console.exe galroTia.Tests.dll -method " + typeof(ExitTests).FullName + ".ExitClearsInputFilesAndEndsTheProcess");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.EnvironmentVariables["GALROTIA_EXIT_CHILD"] = "1";
            try
            {
                using (Process child = Process.Start(info))
                {
                    // Reading output to the end before waiting keeps the child from blocking on a
                    // full output pipe.
                    child.StandardOutput.ReadToEnd();
                    Assert.True(child.WaitForExit(120000));
                    // An exit code of 0 means Exit ended the child, because a failing test would
                    // give a nonzero code.
                    Assert.Equal(0, child.ExitCode);
                }
                Assert.Equal("", config.ReadNodeSetting("SoftwareConfig", "InputFiles"));
            }
            finally
            {
                // A file left in InputFiles would make the next start sweep the LAN for friends.
                config.ClearNodeSetting("SoftwareConfig", "InputFiles");
            }
        }
    }
}
