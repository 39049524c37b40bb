/*
 * Drives the shared MainForm through its private handlers to check the LAN friend features:
 * nickname and avatar settings, friend rows and their check boxes, discovery replies, file offers,
 * transfers, cancels and the input-files message. Receive puts peer datagrams into the form's
 * received-UDP queue, so the form's listener thread handles them as if a loopback peer had sent
 * them. Every control read or write goes through app.Form.Invoke, because the controls belong to
 * the form's thread, and OnDialog drives the modal dialogs the form opens from a pool thread. All
 * tests in the MainForm collection share one form and one config, so tests that change settings
 * put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using galroTia.Common;
using ListViewEmbeddedControls;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// A test that makes the program sweep the /24 of its own address runs only where every local
    /// address is in the test hosts' 10.77.0.0/24 (tests/galroTia.Tests/netns-peers); elsewhere it is skipped.
    /// </summary>
    public class TestHostFactAttribute : FactAttribute
    {
        /// <summary>
        /// xUnit builds the attribute while it discovers tests, so the address check runs once for
        /// each marked test. A local address outside 10.77.0. sets Skip, and xUnit then reports the
        /// test as skipped without running it. An empty address list passes All, so in that case
        /// the test is not skipped.
        /// </summary>
        public TestHostFactAttribute()
        {
            if (!Dns.GetHostByName(Dns.GetHostName()).AddressList.All(a => a.ToString().StartsWith("10.77.0.")))
            {
                Skip = "sweeps the own /24: run inside netns-peers host A";
            }
        }
    }

    /// <summary>
    /// LAN friends through MainForm's own handlers. Peers are loopback addresses: their UDP messages are
    /// put in the queue the form's receiver fills, and what the form sends goes to 127.0.0.x only.
    /// </summary>
    [Collection("MainForm")]
    public class FriendTests
    {
        /// <summary>
        /// The fixture that owns the one MainForm; xUnit injects it for the MainForm collection, so
        /// any state a test changes carries over into later tests.
        /// </summary>
        private readonly MainFormFixture app;
        /// <summary>
        /// Reads and writes the settings the form's handlers save, so tests can check what a
        /// handler stored and restore the old value afterwards.
        /// </summary>
        private readonly ConfigHelper config = new ConfigHelper();

        public FriendTests(MainFormFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Appends the parts to the startup folder in order; for example, Data("xmldata",
        /// "SoftwareConfig.xml") gives StartupPath/xmldata/SoftwareConfig.xml.
        /// </summary>
        private static string Data(params string[] parts)
        {
            return Path.Combine(new[] { Application.StartupPath }.Concat(parts).ToArray());
        }

        /// <summary>A datagram from ip as fSaveingListen hands it to fListenThread.</summary>
        private void Receive(string ip, string xml)
        {
            // No socket is involved. Port 8888 is only recorded in the endpoint, and the parsed
            // address is the sender the form's handlers see.
            app.Get<Queue<tReceiveUdp>>("ReceivedUdpQueue").Enqueue(new tReceiveUdp { ReceivedUdpPoint = new IPEndPoint(IPAddress.Parse(ip), 8888), ReceivedUdpString = xml });
        }

        private void Reply(string ip, string nick, string type, string id)
        {
            // Builds a code 22 response with nickname, picture type and picture id. Type 0 with a
            // number gives a built-in avatar; type 1 with an empty id is the case where the avatar
            // is fetched from the peer.
            Receive(ip, "<?xml version='1.0' encoding='utf-8'?><CMD_RES code='22' index='20' res='0' ><Nickname>" + nick + "</Nickname><Picturetype>" + type + "</Picturetype><PictureID>" + id + "</PictureID></CMD_RES>");
        }

        /// <summary>
        /// Runs act on the first open form of type T (a modal dialog) once the dialog's own message loop
        /// runs. Its thread pumps messages while the form is made and loaded, so an act run as soon as the
        /// handle exists could click before Load had filled the form.
        /// </summary>
        private static Task OnDialog<T>(Action<T> act) where T : Form
        {
            return Task.Run(() =>
            {
                // Polls up to 300 times with 100 ms between tries, about 30 seconds. If the dialog
                // never shows up, the task ends without running act, so callers find this out
                // through their own assertions.
                for (int i = 0; i < 300; i++)
                {
                    T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    // Invoke runs the check on the dialog's own thread, so act can touch the
                    // dialog's controls directly. A false result only means the loop has not
                    // started yet, and the poll tries again.
                    if (form != null && form.IsHandleCreated && (bool)form.Invoke((Func<bool>)(() =>
                    {
                        if (!Application.MessageLoop)
                        {
                            return false;
                        }
                        act(form);
                        return true;
                    })))
                    {
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
        }

        private Control Cell(string list, int col, string ip)
        {
            ListViewEx view = app.Get<ListViewEx>(list);
            // Finds the row whose Tag is the peer's IP and returns the control embedded in column
            // col of that row. First throws if no row has that IP, which is why callers wait with
            // HasFriend first. As used here, column 0 is the avatar picture, 1 the nickname and 2
            // the check box.
            return (Control)app.Form.Invoke((Func<Control>)(() => view.GetEmbeddedControl(col, view.Items.Cast<ListViewItem>().First(i => (string)i.Tag == ip).Index)));
        }

        private bool HasFriend(string ip)
        {
            // The row appears only after the listener thread has handled the queued reply, so this
            // polls with app.WaitFor and returns false if the row never appears.
            return app.WaitFor(() => app.Get<ListViewEx>("ListWfriend").Items.Cast<ListViewItem>().Any(i => (string)i.Tag == ip));
        }

        private string[] Statuses(string name)
        {
            ListViewEx tran = app.Get<ListViewEx>("TranListViewex");
            // Matches transfer rows by the file name in subitem 1. Each row's Tag is the row index
            // that GetEmbeddedControl expects, and column 5 holds the status text. One name can
            // match several rows, one for each side of a transfer.
            return (string[])app.Form.Invoke((Func<string[]>)(() => tran.Items.Cast<ListViewItem>().Where(i => i.SubItems[1].Text == name).Select(i => tran.GetEmbeddedControl(5, (int)i.Tag).Text).ToArray()));
        }

        private static string Tip(string key)
        {
            // Reads the same localized status strings the form shows, so comparisons follow the
            // form's culture.
            return new System.Resources.ResourceManager("galroTia.Resource", typeof(MainForm).Assembly).GetString(key);
        }

        [Fact]
        public void NicknameEditAndAvatarPickAreSaved()
        {
            // The old nickname is kept and written back in finally, so later tests see the
            // previous value.
            string old = config.ReadAppSetting("PersonConfig", "NickName");
            try
            {
                app.Call("Lab_NickName_Click", null, EventArgs.Empty);
                app.Form.Invoke((Action)(() => app.Get<TextBox>("text_NickName").Text = " tester "));
                // A carriage return commits the edit. The expected "tester" shows that the
                // surrounding spaces of " tester " are trimmed before saving.
                app.Call("text_NickName_KeyPress", null, new KeyPressEventArgs('\r'));
                Assert.Equal("tester", config.ReadAppSetting("PersonConfig", "NickName"));
                Assert.Equal("tester", app.Get<Label>("Lab_NickName").Tag);

                // The avatar dialog: the fourth of its 20 avatars is clicked.
                Task pick = OnDialog<PersonalSetting>(f => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(f.Controls[0].Controls[3], new object[] { EventArgs.Empty }));
                // The mouse-up opens PersonalSetting modally and does not return until the dialog
                // closes, so the pick had to be scheduled with OnDialog before this call.
                app.Call("pictureBox3_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                pick.Wait();
                // Picking index 3 stores type 0 and id 3, and copies weiyou_system_3.png byte for
                // byte to CurrentImage.png.
                Assert.Equal("0", config.ReadAppSetting("PersonConfig", "Picturetype"));
                Assert.Equal("3", config.ReadAppSetting("PersonConfig", "PictureID"));
                Assert.Equal(File.ReadAllBytes(Data("SettingImage", "LocalImage", "weiyou_system_3.png")), File.ReadAllBytes(Data("SettingImage", "CurrentImage", "CurrentImage.png")));
            }
            finally
            {
                config.WriteAppSetting("PersonConfig", "NickName", old);
            }
        }

        [Fact]
        public void TickingOneFriendTicksOnlyThatFriend()
        {
            Reply("127.0.0.11", "peer11", "0", "1");
            Reply("127.0.0.12", "peer12", "0", "2");
            Assert.True(HasFriend("127.0.0.11") && HasFriend("127.0.0.12"), "no rows for the peers");
            CheckBox ticked = (CheckBox)Cell("ListWfriend", 2, "127.0.0.11");
            // Click runs on the form's thread so the check box's own handler runs the way a user
            // click would.
            app.Form.Invoke((Action)(() => MainFormFixture.Click(ticked)));
            Assert.True(ticked.Checked);
            Assert.False(((CheckBox)Cell("ListWfriend", 2, "127.0.0.12")).Checked);
            // A second click unticks the row, so the shared friend list is left with no friend
            // ticked.
            app.Form.Invoke((Action)(() => MainFormFixture.Click(ticked)));
        }

        [Fact]
        public void FriendListIsClearedAfterAFriendWasTicked()
        {
            Reply("127.0.0.13", "peer13", "0", "3");
            Assert.True(HasFriend("127.0.0.13"), "no row for the peer");
            app.Form.Invoke((Action)(() => MainFormFixture.Click(Cell("ListWfriend", 2, "127.0.0.13"))));
            // The assertions show initfriendLIst removes every row and resets the select-all box
            // to Unchecked even after a friend was ticked.
            app.Call("initfriendLIst");
            Assert.Equal(0, (int)app.Form.Invoke((Func<int>)(() => app.Get<ListViewEx>("ListWfriend").Items.Count)));
            Assert.Equal(CheckState.Unchecked, app.Get<CheckBox>("cbFriendAllselect").CheckState);
        }

        [Fact]
        public void NetworkChoiceKeepsTheChosenAddress()
        {
            try
            {
                IPAddress chosen = (IPAddress)app.Form.Invoke((Func<IPAddress>)(() =>
                {
                    // The dialog is created and shown inside Invoke, so its modal loop runs on the
                    // form's thread. Shown fires once the dialog is first displayed, and only then
                    // are its controls clicked.
                    MessageBoxChoiceIP choice = new MessageBoxChoiceIP(new[] { IPAddress.Parse("127.0.0.1"), IPAddress.Parse("127.0.0.2") });
                    choice.Shown += (s, e) =>
                    {
                        choice.Controls.Find("radioButton1", true).OfType<RadioButton>().Single().Checked = true;
                        choice.Controls.Find("BtnOK", true).OfType<Button>().Single().PerformClick();
                    };
                    choice.ShowDialog();
                    return choice.retIPAddress;
                }));
                Assert.Equal("127.0.0.2", chosen.ToString());
                Assert.Equal("127.0.0.2", config.ReadAppSetting("SoftwareConfig", "LocalIP"));
            }
            finally
            {
                // LocalIP is reset to an empty string, not to an earlier value.
                config.WriteAppSetting("SoftwareConfig", "LocalIP", "");
            }
        }

        [Fact]
        public void DiscoveryReplyListsNicknameAndAvatarFetchedOver8890()
        {
            // The peer asked first (M1), so it is known before its reply names it.
            Receive("127.0.0.3", "<?xml version='1.0' encoding='utf-8'?><CMD_REQ  code='22' index='22'  />");
            // Type 0 with id 5 is a built-in avatar, so the picture box gets an image without any
            // fetch.
            Reply("127.0.0.3", "peer3", "0", "5");
            Assert.True(HasFriend("127.0.0.3"), "no row for the peer");
            Assert.Equal("peer3", Cell("ListWfriend", 1, "127.0.0.3").Text);
            // The peer must also be in the static myFriends list, under the nickname from its
            // reply.
            Assert.Equal("peer3", MainForm.myFriends.Single(f => f.FriendIP == "127.0.0.3").NickName);
            Assert.NotNull(((PictureBox)Cell("ListWfriend", 0, "127.0.0.3")).Image);

            // An imported avatar comes from the peer's TCP 8890: here the form's own avatar server.
            string picture = Data("SettingImage", "CurrentImage", "CurrentImage.png");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            // Saves a blank 30x20 PNG as the form's own current image. That size is what the later
            // wait looks for on the peer's avatar.
            new Bitmap(30, 20).Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            config.WriteAppSetting("PersonConfig", "Picturetype", "1");
            try
            {
                // ReadInfoForConfig reloads the settings so the form takes Picturetype 1, and
                // BeginReturnHeadThread starts the server that the fetch over 8890 reaches.
                app.Call("ReadInfoForConfig");
                app.Call("BeginReturnHeadThread");
                Reply("127.0.0.4", "peer4", "1", "");
                Assert.True(HasFriend("127.0.0.4"), "no row for the peer");
                PictureBox avatar = (PictureBox)Cell("ListWfriend", 0, "127.0.0.4");
                // The fetch runs in the background, so the test waits until the row's image has
                // the 30x20 size of the saved PNG.
                Assert.True(app.WaitFor(() => avatar.Image.Size == new Size(30, 20)), "the imported avatar was not fetched");
            }
            finally
            {
                // Picturetype is set back to 0 and reloaded, so later tests see a built-in avatar
                // again; the test image is then deleted.
                config.WriteAppSetting("PersonConfig", "Picturetype", "0");
                app.Call("ReadInfoForConfig");
                File.Delete(picture);
            }
        }

        /// <summary>
        /// The form offers two files to peer 127.0.0.9, receives its own offer as from 127.0.0.1 and
        /// accepts it; the acceptance, as from 127.0.0.9, makes it connect to 127.0.0.9:8889, its own
        /// listener, which sees 127.0.0.1: both ends of the transfer run in the form.
        /// </summary>
        [Fact]
        public void AcceptedFilesArriveWithEqualBytes()
        {
            // A unique temporary folder holds the two files to send. One name contains a space,
            // and the received copy must still arrive under that exact name.
            string dir = Path.Combine(Path.GetTempPath(), "galroTia-send-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            byte[] data = new byte[300000];
            // A fixed seed gives the same 300000 bytes on every run.
            new Random(4).NextBytes(data);
            string a = Guid.NewGuid().ToString("N") + " a.bin", b = Guid.NewGuid().ToString("N") + ".txt";
            File.WriteAllBytes(Path.Combine(dir, a), data);
            File.WriteAllText(Path.Combine(dir, b), "hello");
            // Received files are written to FileSavingPath, so the test reads it to compare the
            // copies and delete them afterwards.
            string saving = config.ReadAppSetting("SoftwareConfig", "FileSavingPath");
            try
            {
                Reply("127.0.0.9", "peer9", "0", "1");
                Assert.True(HasFriend("127.0.0.9"), "no row for the peer");
                ListView files = app.Get<ListView>("FilesView");
                // FillFilesView lists the folder's files. Selecting them all and ticking the peer,
                // on the form's thread, sets up the files and recipient that BtnSendtofriend_Click
                // sends.
                app.Call("FillFilesView", files, dir);
                app.Form.Invoke((Action)(() =>
                {
                    foreach (ListViewItem item in files.Items)
                    {
                        item.Selected = true;
                    }
                    ((CheckBox)Cell("ListWfriend", 2, "127.0.0.9")).Checked = true;
                }));
                app.Call("BtnSendtofriend_Click", app.Get<Button>("BtnSendtofriend"), EventArgs.Empty);

                XmlDocument offer = new XmlDocument();
                offer.Load(Data("xmldata", "sendfileAnswer.xml"));
                string answer = null;
                // Handling the replayed offer opens the modal accept dialog, so OnDialog must
                // start before Receive. Clicking yesbtn accepts the offer, and returnxml holds the
                // acceptance message.
                Task accept = OnDialog<SendListForm>(f =>
                {
                    f.Controls.Find("yesbtn", true).OfType<Button>().Single().PerformClick();
                    answer = f.returnxml.InnerXml;
                });
                Receive("127.0.0.1", offer.InnerXml);
                accept.Wait();
                Assert.NotNull(answer);
                Receive("127.0.0.9", answer);

                // Two files, each with a sending row and a receiving row, give four rows that must
                // all show donetip. If the wait times out, the failure message lists the statuses
                // it found.
                Assert.True(app.WaitFor(() => Statuses(a).Concat(Statuses(b)).Count(s => s == Tip("donetip")) == 4), "rows: " + string.Join(",", Statuses(a).Concat(Statuses(b))));
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(saving, a)));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(saving, b)));
            }
            finally
            {
                // Deletes the source folder and both received copies.
                Directory.Delete(dir, true);
                File.Delete(Path.Combine(saving, a));
                File.Delete(Path.Combine(saving, b));
            }
        }

        [Fact]
        public void CancelMarksTheRowsOfBothSides()
        {
            // A new name on every run keeps this test's rows apart from rows that earlier tests
            // left in the shared transfer list.
            string name = Guid.NewGuid().ToString("N") + ".bin";
            // OnDialog starts before the offer arrives, because handling the offer opens the modal
            // accept dialog.
            Task accept = OnDialog<SendListForm>(f => f.Controls.Find("yesbtn", true).OfType<Button>().Single().PerformClick());
            Receive("127.0.0.5", "<?xml version=\"1.0\" encoding=\"utf-8\"?><MSG_INF code=\"301\" index=\"301\"><ACTION>  PUT </ACTION><FILE name=\"" + name + "\" size=\"5\" /><FILE name=\"x" + name + "\" size=\"5\" /></MSG_INF>");
            accept.Wait();
            // Each of the two accepted files, name and "x" + name, must have exactly one row
            // before any cancel.
            Assert.True(app.WaitFor(() => Statuses(name).Length == 1 && Statuses("x" + name).Length == 1), "no rows for the accepted files");

            // The peer cancels one (message 302); here the other is ticked and cancelled.
            Receive("127.0.0.5", "<?xml version='1.0' encoding='utf-8'?><MSG_INF  code ='302' index='302' ><FILE  name='" + name + "' action='CANCEL' /></MSG_INF>");
            // The 302 CANCEL names only the first file, so only that file's row must change to
            // canceltip.
            Assert.True(app.WaitFor(() => Statuses(name)[0] == Tip("canceltip")), "the peer's cancel was not shown");
            ListViewEx tran = app.Get<ListViewEx>("TranListViewex");
            // Column 0 of a transfer row holds its check box. Ticking the row for "x" + name
            // selects it for TrantoolStripCancel_Click.
            app.Form.Invoke((Action)(() => ((CheckBox)tran.GetEmbeddedControl(0, (int)tran.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "x" + name).Tag)).Checked = true));
            app.Call("TrantoolStripCancel_Click", null, EventArgs.Empty);
            Assert.True(app.WaitFor(() => Statuses("x" + name)[0] == Tip("canceltip")), "the own cancel was not shown");
        }

        [Fact]
        public void OfferClosedByItsTitleBarEndsItsForegroundLoop()
        {
            // Set on the dialog's thread to the thread stored in SetWin's Th field. Both fields
            // are private, so they are read through reflection.
            Thread loop = null;
            Task close = OnDialog<SendListForm>(f =>
            {
                object setWin = typeof(SendListForm).GetField("SetWin", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f);
                loop = (Thread)setWin.GetType().GetField("Th", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(setWin);
                // Closes the dialog while its thread is still running, so the test can check that
                // the thread then ends on its own.
                f.Close();
            });
            Receive("127.0.0.6", "<?xml version=\"1.0\" encoding=\"utf-8\"?><MSG_INF code=\"301\" index=\"301\"><ACTION>  PUT </ACTION><FILE name=\"x.bin\" size=\"5\" /></MSG_INF>");
            close.Wait();
            try
            {
                // Join waits up to 10 seconds. Abort in finally stops the thread if it is still
                // running, so it does not outlive the test.
                Assert.True(loop.Join(10000), "the dialog's foreground loop kept running");
            }
            finally
            {
                loop.Abort();
            }
        }

        [Fact]
        public void InputFilesOfOneNameAreOfferedOnce()
        {
            string file = Path.Combine(Path.GetTempPath(), "galroTia-twice.txt");
            File.WriteAllText(file, "x");
            try
            {
                Reply("127.0.0.14", "peer14", "0", "4");
                Assert.True(HasFriend("127.0.0.14"), "no row for the peer");
                app.Form.Invoke((Action)(() =>
                {
                    // With nothing selected in FilesView, SystemInputData is the only source of
                    // files for the send.
                    app.Get<ListView>("FilesView").SelectedItems.Clear();
                    ((CheckBox)Cell("ListWfriend", 2, "127.0.0.14")).Checked = true;
                    // As message 1025 reads them from InputFiles: the same name twice.
                    typeof(MainForm).GetField("SystemInputData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(app.Form, file + "|" + file);
                }));
                app.Call("BtnSendtofriend_Click", app.Get<Button>("BtnSendtofriend"), EventArgs.Empty);

                XmlDocument offer = new XmlDocument();
                offer.Load(Data("xmldata", "sendfileAnswer.xml"));
                // The same path given twice must produce only one FILE element in the saved offer.
                Assert.Equal(1, offer.SelectNodes("//FILE").Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestHostFact]
        public void Message1025OpensTheFriendListWithTheInputFiles()
        {
            string file = Path.Combine(Path.GetTempPath(), "galroTia-input.txt");
            File.WriteAllText(file, "x");
            XmlDocument doc = new XmlDocument();
            // Appends a Files entry with the path under InputFiles in SoftwareConfig.xml; finally
            // clears InputFiles again.
            doc.Load(Data("xmldata", "SoftwareConfig.xml"));
            XmlElement entry = doc.CreateElement("Files");
            entry.SetAttribute("Path", file);
            doc.SelectSingleNode("//InputFiles").AppendChild(entry);
            doc.Save(Data("xmldata", "SoftwareConfig.xml"));
            try
            {
                app.Form.Invoke((Action)(() =>
                {
                    // Calls the form's DefWndProc directly with a 1025 message on the form's
                    // thread, so the handler has run before the assertions.
                    object[] message = { Message.Create(app.Form.Handle, 1025, IntPtr.Zero, IntPtr.Zero) };
                    typeof(MainForm).GetMethod("DefWndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(app.Form, message);
                }));
                Assert.Equal(file, app.Get<string>("SystemInputData"));
                // The handler stores the path in SystemInputData and sets panelFriend's first
                // column to a width of 175.
                Assert.Equal(175f, app.Get<TableLayoutPanel>("panelFriend").ColumnStyles[0].Width);
            }
            finally
            {
                config.ClearNodeSetting("SoftwareConfig", "InputFiles");
            }
        }
    }
}
