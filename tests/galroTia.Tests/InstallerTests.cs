/*
 * Checks the installer's WelcomeForm by setting its private path box and calling its private
 * Confirm_Click and Cancel_Click handlers on the shared MainForm's thread. One test compares the
 * written files with every entry in the ObvoLio.SetupResource set plus 20 avatar images. The other
 * checks that a confirm with an empty path and a cancel both leave the target folder empty.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using ObvoLio;
using Xunit;

namespace galroTia.Tests
{
    /// <summary>
    /// Mono's Windows Forms wants one GUI thread, so the installer's form is made and clicked on
    /// the thread of the shared MainForm.
    /// </summary>
    [Collection("MainForm")]
    public class InstallerTests
    {
        /// <summary>
        /// Private instance members, used for every reflection lookup on WelcomeForm.
        /// </summary>
        private static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly MainFormFixture app;

        public InstallerTests(MainFormFixture app)
        {
            this.app = app;
        }

        private WelcomeForm FormFor(string dir)
        {
            // The form is created inside Invoke, so its controls belong to the thread that the
            // later clicks run on.
            return (WelcomeForm)app.Form.Invoke((Func<WelcomeForm>)(() =>
            {
                WelcomeForm form = new WelcomeForm();
                ((TextBox)typeof(WelcomeForm).GetField("textBoxPath", Private).GetValue(form)).Text = dir;
                return form;
            }));
        }

        private void Click(WelcomeForm form, string handler)
        {
            // Calls the named private handler synchronously on the GUI thread, with a null sender
            // and empty event arguments.
            app.Form.Invoke((Action)(() => typeof(WelcomeForm).GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty })));
        }

        [Fact]
        public void ConfirmWritesEveryPayloadAndTheAvatars()
        {
            string dir = Path.Combine(Path.GetTempPath(), "obvolio-" + Guid.NewGuid().ToString("N"));
            WelcomeForm form = FormFor(dir);
            Click(form, "Confirm_Click");

            // Loads the invariant-culture resource set, where each payload is a byte array.
            ResourceSet payloads = new ResourceManager("ObvoLio.SetupResource", typeof(WelcomeForm).Assembly).GetResourceSet(CultureInfo.InvariantCulture, true, true);
            string[] written = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            // Expects one file per payload plus the 20 avatars, so any extra or missing file
            // changes the count.
            Assert.Equal(payloads.Cast<DictionaryEntry>().Count() + 20, written.Length);
            foreach (DictionaryEntry payload in payloads)
            {
                Assert.Contains(written, f => File.ReadAllBytes(f).SequenceEqual((byte[])payload.Value));
            }
            // Two payloads are checked by name against the exact paths they are written to.
            Assert.Equal((byte[])payloads.GetObject("galroTia"), File.ReadAllBytes(Path.Combine(dir, "galroTia.exe")));
            Assert.Equal((byte[])payloads.GetObject("ERRORLIST"), File.ReadAllBytes(Path.Combine(dir, "xmldata", "ERRORLIST.xml")));
            for (int i = 0; i < 20; i++)
            {
                Assert.True(File.Exists(Path.Combine(dir, "SettingImage", "LocalImage", "weiyou_system_" + i + ".png")), "avatar " + i);
            }
            PictureBox bar = (PictureBox)typeof(WelcomeForm).GetField("pbBar", Private).GetValue(form);
            // Once writing is finished, the progress fill must be as wide as the bar.
            Assert.Equal(bar.Width, ((PictureBox)typeof(WelcomeForm).GetField("pbBarFill", Private).GetValue(form)).Width);
        }

        [Fact]
        public void CancelAndConfirmWithoutFolderWriteNothing()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obvolio-" + Guid.NewGuid().ToString("N"))).FullName;
            string cwd = Environment.CurrentDirectory;
            try
            {
                // The current directory is switched to the empty folder for the confirm with an
                // empty path, so any relative write would land there and fail the final check.
                Environment.CurrentDirectory = dir;
                Click(FormFor(""), "Confirm_Click");
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            WelcomeForm form = FormFor(dir);
            Click(form, "Cancel_Click");
            // Cancel must dispose the form, and the folder must still have no entries.
            Assert.True(form.IsDisposed);
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }
    }
}
