/*
 * Exercises the local file pane of the shared MainForm by calling its private handlers through the
 * fixture, then checking both the list view and the disk. Each test instance makes a fresh desktop
 * folder holding a.txt and a subfolder sub with inner.txt, opens it through the location combo,
 * and removes it on dispose, so every test starts inside a folder with exactly two entries.
 * Listings are filled on a background thread exposed as FillLocalThread, and WaitFill polls until
 * that thread has ended and the wanted name is shown. Message boxes that a handler raises are
 * closed by Answer, which must be started before the call that opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// The local pane's jobs, done through MainForm's own handlers on a folder made on the desktop.
    /// </summary>
    [Collection("MainForm")]
    public class LocalPaneTests : IDisposable
    {
        private readonly MainFormFixture app;
        private readonly ListView files;
        private readonly string dir;

        public LocalPaneTests(MainFormFixture app)
        {
            this.app = app;
            files = app.Get<ListView>("FilesView");
            // The name is "lp-" plus the first 8 of the 32 hex digits of a GUID in "N" form, so
            // instances do not share a folder and Dispose deletes only its own.
            dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "lp-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "inner.txt"), "12345");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
            Open(dir);
        }

        public void Dispose()
        {
            // The gone-from-disk refresh test deletes the folder itself, so the check keeps
            // Dispose from failing on a missing path; the recursive delete also removes whatever a
            // test added.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>Chooses the desktop in the location combo (after the computer, so that the choice is
        /// a change), then double-clicks the folder.</summary>
        private void Open(string folder)
        {
            ComboBox combo = app.Get<ComboBox>("comboList");
            // The combo is filled after the form starts, so setting an index before it has items
            // would fail.
            Assert.True(app.WaitFor(() => combo.Items.Count > 0), "the location combo stayed empty");
            // Both assignments run in one Invoke on the form's thread, which owns the combo; index
            // 0 is taken to list the desktop, since the next step waits for the test folder's name
            // there.
            app.Form.Invoke((Action)(() => { combo.SelectedIndex = 2; combo.SelectedIndex = 0; }));
            // The folder's row must exist before it can be selected and double-clicked, and a.txt
            // appearing afterwards confirms the pane shows this folder.
            WaitFill(Path.GetFileName(folder));
            DoubleClick(Path.GetFileName(folder));
            WaitFill("a.txt");
        }

        private void WaitFill(string name)
        {
            // Both conditions are needed: a finished thread alone may still be the previous
            // fill's, and the name alone may appear while rows are still being added; for example,
            // after a double-click the old listing lacks the new name, so the check passes only
            // once the new fill has ended.
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && Names().Contains(name)), name + " not listed");
        }

        private string[] Names()
        {
            return files.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private void Select(params string[] names)
        {
            app.Form.Invoke((Action)(() =>
            {
                foreach (ListViewItem item in files.Items)
                {
                    // Every item is set, so unnamed items are deselected, and a call with no names
                    // clears the selection.
                    item.Selected = names.Contains(item.Text);
                }
            }));
        }

        private void DoubleClick(string name)
        {
            Select(name);
            // The handler acts on the selected item, so the selection is made first.
            app.Call("FilesView_DoubleClick", files, EventArgs.Empty);
        }

        /// <summary>Answers the next message boxes, one after the other, with the given buttons, as a user would.</summary>
        private static void Answer(params DialogResult[] results)
        {
            // Per result, the thread polls every 100 ms for up to 100 tries (about 10 s); if no
            // box turns up it moves on to the next result, and being a background thread it never
            // keeps the test process alive.
            new Thread(() =>
            {
                Form last = null;
                foreach (DialogResult result in results)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        Thread.Sleep(100);
                        // Excluding the last box handled keeps one that is still closing, and so
                        // still in OpenForms, from taking the next answer.
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainForm) && f != last);
                        if (box != null)
                        {
                            // Setting DialogResult and closing on the box's own thread returns
                            // that button to the handler waiting on it.
                            box.Invoke((Action)(() => { box.DialogResult = result; box.Close(); }));
                            last = box;
                            break;
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Does a user's step on the form's thread while a fill runs, and fails if the window stops answering.</summary>
        private void WhileFilling(Action step)
        {
            bool filling = false;
            // BeginInvoke queues the step on the form's thread; the flag records whether the fill
            // is still running at the moment the step runs.
            IAsyncResult done = app.Form.BeginInvoke((Action)(() =>
            {
                filling = app.Get<Thread>("FillLocalThread").IsAlive;
                step();
            }));
            // If the form's thread is blocked, the queued step never completes, and the 30 s wait
            // fails the test rather than hanging it.
            Assert.True(done.AsyncWaitHandle.WaitOne(30000), "the window hung");
            // Without this check a fast fill could end first and the test would prove nothing
            // about input during a fill.
            Assert.True(filling, "the step came after the fill");
        }

        [Fact]
        public void BrowseOpensAFolderGoesBackAndRefreshes()
        {
            Assert.Contains("sub", Names());
            ListViewItem file = files.Items.Cast<ListViewItem>().First(i => i.Text == "a.txt");
            // a.txt holds the three bytes "abc", so the size column shows 3.00 B; the next column
            // is the creation time in yyyy-MM-dd HH:mm:ss.
            Assert.Equal("3.00 B", file.SubItems[1].Text);
            Assert.Equal(new FileInfo(Path.Combine(dir, "a.txt")).CreationTime.ToString("yyyy-MM-dd HH:mm:ss"), file.SubItems[2].Text);
            DoubleClick("sub");
            WaitFill("inner.txt");
            // Going back from sub must list the test folder again, shown by sub reappearing.
            app.Call("LocalBackward");
            WaitFill("sub");
            // The file is written after the listing, so it can only appear if the refresh reads
            // the disk again.
            File.WriteAllText(Path.Combine(dir, "new.txt"), "n");
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("new.txt");
        }

        [Fact]
        public void BackspaceAndLocationChoiceDuringAFillLeaveTheWindowWorking()
        {
            // 5000 empty files keep the fill running long enough for the key press and the combo
            // choice to land during it.
            Directory.CreateDirectory(Path.Combine(dir, "many"));
            for (int i = 0; i < 5000; i++)
            {
                File.WriteAllText(Path.Combine(dir, "many", i + ".txt"), "");
            }
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("many");
            DoubleClick("many");
            // '\b' is Backspace, which is expected to go up to the parent mid-fill; the parent's
            // listing must then hold no row from the abandoned fill, such as 0.txt.
            WhileFilling(() => app.Call("FilesView_KeyPress", files, new KeyPressEventArgs('\b')));
            WaitFill("a.txt");
            Assert.DoesNotContain("0.txt", Names());

            DoubleClick("many");
            ComboBox combo = app.Get<ComboBox>("comboList");
            // Index 2 is the choice expected to show the drive list; the final wait then checks
            // that no rows of the abandoned folder remain.
            WhileFilling(() => combo.SelectedIndex = 2);
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && !Names().Contains("0.txt")), "the drive list was not shown");
        }

        [Fact]
        public void RefreshOfAFolderGoneFromDiskSaysWhyAndLeavesTheListWorking()
        {
            // Removing the open folder makes the refresh fail, and the single OK closes the
            // message that explains why.
            Directory.Delete(dir, true);
            Answer(DialogResult.OK);
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            // PBLocalback being enabled again is taken as the sign that the pane is no longer
            // busy.
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && app.Get<Control>("PBLocalback").Enabled), "the list stayed busy");
            // Recreating the folder with a new entry checks that refresh still works on the same
            // path after the failure.
            Directory.CreateDirectory(Path.Combine(dir, "back"));
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("back");
        }

        [Fact]
        public void DoubleClickingAFileHandsItToTheSystem()
        {
            string script = Path.Combine(dir, "run.sh");
            // The script creates a marker file next to itself, so the marker existing proves the
            // double-click launched it through the system.
            File.WriteAllText(script, "#!/bin/sh\ntouch \"" + script + ".ran\"\n");
            // The script must be executable for the system to run it directly.
            System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("run.sh");
            DoubleClick("run.sh");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(script + ".ran"), 10000));
        }

        [Fact]
        public void NewFolderTakesTheTypedName()
        {
            // With nothing selected, the create handler works in the listed folder.
            Select();
            app.Call("toolStripCreate_Click", null, EventArgs.Empty);
            Assert.True(Directory.Exists(Path.Combine(dir, "New folder")));
            // The new folder's row is taken to be the last one, and the label-edit handler is
            // called as if the user typed a name into it.
            app.Call("FilesView_AfterLabelEdit", files, new LabelEditEventArgs(files.Items.Count - 1, "typed"));
            Assert.True(Directory.Exists(Path.Combine(dir, "typed")));
            Assert.False(Directory.Exists(Path.Combine(dir, "New folder")));
        }

        [Fact]
        public void NewFolderInAnEmptyFolderIsMadeThere()
        {
            Directory.CreateDirectory(Path.Combine(dir, "empty"));
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("empty");
            DoubleClick("empty");
            // A finished fill with zero rows tells an opened empty folder apart from the parent's
            // listing, which still has rows.
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && files.Items.Count == 0), "the empty folder was not opened");
            // With the list empty, the new folder must still be made inside empty, not in its
            // parent.
            app.Call("toolStripCreate_Click", null, EventArgs.Empty);
            Assert.True(Directory.Exists(Path.Combine(dir, "empty", "New folder")));
        }

        [Fact]
        public void HiddenFoldersAndFilesAreNotListed()
        {
            // Names starting with a dot count as hidden here; waiting for shown.txt makes sure the
            // listing is complete before checking that the others are absent.
            Directory.CreateDirectory(Path.Combine(dir, ".hidden"));
            File.WriteAllText(Path.Combine(dir, ".hidden.txt"), "h");
            File.WriteAllText(Path.Combine(dir, "shown.txt"), "s");
            app.Call("toolStripReflash_Click", null, EventArgs.Empty);
            WaitFill("shown.txt");
            Assert.DoesNotContain(".hidden", Names());
            Assert.DoesNotContain(".hidden.txt", Names());
        }

        [Fact]
        public void RenameMovesTheItemOnDisk()
        {
            Select("sub");
            // The row index of sub is passed as the item of the label edit.
            int index = files.SelectedIndices[0];
            app.Call("FilesView_AfterLabelEdit", files, new LabelEditEventArgs(index, "renamed"));
            Assert.True(Directory.Exists(Path.Combine(dir, "renamed")));
            Assert.False(Directory.Exists(Path.Combine(dir, "sub")));
        }

        [Fact]
        public void RenameRefusesATakenOrEmptyName()
        {
            Select("a.txt");
            int index = files.SelectedIndices[0];
            // Each refused name raises a box, so an answer is started before each call: "sub" is
            // taken by the folder, "" is empty, and "x/y" holds a path separator.
            Answer(DialogResult.OK);
            app.Call("FilesView_AfterLabelEdit", files, new LabelEditEventArgs(index, "sub"));
            Answer(DialogResult.OK);
            app.Call("FilesView_AfterLabelEdit", files, new LabelEditEventArgs(index, ""));
            Answer(DialogResult.OK);
            app.Call("FilesView_AfterLabelEdit", files, new LabelEditEventArgs(index, "x/y"));
            Assert.Equal("abc", File.ReadAllText(Path.Combine(dir, "a.txt")));
            Assert.True(Directory.Exists(Path.Combine(dir, "sub")));
            // Only a.txt and sub remain, so no refused rename created or moved anything.
            Assert.Equal(2, Directory.GetFileSystemEntries(dir).Length);
        }

        [Fact]
        public void DeleteRemovesConfirmedFilesAndFolders()
        {
            Select("a.txt", "sub");
            // Answering No to the confirmation leaves both items in place.
            Answer(DialogResult.No);
            app.Call("toolStripDel_Click", null, EventArgs.Empty);
            Assert.Equal(2, Directory.GetFileSystemEntries(dir).Length);
            // Waits for the list to settle before the next selection.
            WaitFill("a.txt");

            // A folder with a file in use is kept whole, and the user is told.
            File.WriteAllText(Path.Combine(dir, "sub", "other.txt"), "o");
            // FileShare.None holds inner.txt open with no sharing until the block ends; Yes
            // confirms the delete and OK closes the message that follows.
            using (new FileStream(Path.Combine(dir, "sub", "inner.txt"), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Select("sub");
                Answer(DialogResult.Yes, DialogResult.OK);
                app.Call("toolStripDel_Click", null, EventArgs.Empty);
            }
            // Both files remain, including other.txt, which was not locked, so nothing inside the
            // folder was removed.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "sub")).Length);
            WaitFill("sub");
            Select("a.txt", "sub");
            Answer(DialogResult.Yes);
            app.Call("toolStripDel_Click", null, EventArgs.Empty);
            Assert.Empty(Directory.GetFileSystemEntries(dir));
            // The list must also drop the deleted rows, not only the disk.
            Assert.True(app.WaitFor(() => !app.Get<Thread>("FillLocalThread").IsAlive && files.Items.Count == 0), "deleted items still listed");
        }
    }
}
