/*
 * Borderless installer window: the user picks a folder, may tick the desktop-shortcut box, and
 * Confirm writes every embedded payload under that folder, then the twenty avatar images, then the
 * shortcut if ticked. All of the work runs inside Confirm_Click on the UI thread. After each
 * written file, ShowProgress widens a fill picture box nested inside the bar. The shortcut flag is
 * the only state shared between the tick-box handler and Confirm. Every button comes as a pair of
 * normal and pressed images, and AddButton swaps them on hover.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ObvoLio
{
    /// <summary>
    /// Installs galroTia: writes every SetupResource payload and the avatars into the chosen folder.
    /// </summary>
    public class WelcomeForm : Form
    {
        private TextBox textBoxPath = new TextBox();
        private PictureBox pbShortcut = new PictureBox();
        private PictureBox pbBar = new PictureBox();
        private PictureBox pbBarFill = new PictureBox();
        /// <summary>
        /// Flipped by Shortcut_Click and read at the end of Confirm_Click, so the tick can change
        /// any number of times before Confirm.
        /// </summary>
        private bool shortcut;

        public WelcomeForm()
        {
            // With no border the window has no caption bar, so the X button at top right and the
            // Cancel button both end it by calling Close.
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            ClientSize = new Size(390, 200);
            Text = "ObvoLio";
            Controls.Add(new Label { Text = "Install galroTia", Location = new Point(20, 12), AutoSize = true });
            // AddButton gives the button the size of its normal image, so this position is the
            // image's top-left corner.
            AddButton("X", ImageResource.icon_close_n, ImageResource.icon_close_p, new Point(360, 8), Cancel_Click);
            Controls.Add(new Label { Text = "Install folder:", Location = new Point(20, 48), AutoSize = true });
            textBoxPath.SetBounds(20, 70, 322, 22);
            Controls.Add(textBoxPath);
            AddButton("...", ImageResource.icon_file_n, ImageResource.icon_file_p, new Point(348, 70), Folder_Click);
            // This picture box acts as a tick box: the background is the frame and the foreground
            // image is swapped between ticked and unticked by Shortcut_Click.
            pbShortcut.SetBounds(20, 104, 22, 22);
            pbShortcut.BackgroundImage = ImageResource.choose_kuang;
            pbShortcut.Image = ImageResource.choose_n;
            pbShortcut.Click += Shortcut_Click;
            Controls.Add(pbShortcut);
            Controls.Add(new Label { Text = "Desktop shortcut", Location = new Point(48, 108), AutoSize = true });
            pbBar.SetBounds(20, 140, 350, 10);
            pbBar.SizeMode = PictureBoxSizeMode.StretchImage;
            pbBar.Image = ImageResource.jindu_bar_n;
            // The fill is a child of pbBar, so its origin is the bar's own top-left. It starts at
            // zero width, and ShowProgress sets its width as a share of pbBar.Width.
            pbBarFill.SetBounds(0, 0, 0, 10);
            pbBarFill.SizeMode = PictureBoxSizeMode.StretchImage;
            pbBarFill.Image = ImageResource.jindu_bar_p;
            pbBar.Controls.Add(pbBarFill);
            Controls.Add(pbBar);
            AddButton("Confirm", ImageResource.button_confirm_n, ImageResource.button_confirm_p, new Point(215, 165), Confirm_Click);
            AddButton("Cancel", ImageResource.button_cancel_n, ImageResource.button_cancel_p, new Point(295, 165), Cancel_Click);
        }

        /// <summary>
        /// Builds a flat, borderless button sized to the normal image and shows the pressed image
        /// only while the pointer is over it. The lambdas capture both images, so those images must
        /// stay alive as long as the button does.
        /// </summary>
        private void AddButton(string text, Image normal, Image pressed, Point location, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.BackgroundImage = normal;
            // The normal image must not be null, because its Size gives the button its bounds.
            button.Bounds = new Rectangle(location, normal.Size);
            button.MouseEnter += (s, e) => button.BackgroundImage = pressed;
            button.MouseLeave += (s, e) => button.BackgroundImage = normal;
            button.Click += click;
            Controls.Add(button);
        }

        private void Folder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // Cancelling the dialog leaves any typed or earlier chosen path unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                textBoxPath.Text = dialog.SelectedPath;
            }
        }

        private void Shortcut_Click(object sender, EventArgs e)
        {
            shortcut = !shortcut;
            // The image always follows the flag, so the box shows choose_p exactly when a shortcut
            // will be made.
            pbShortcut.Image = shortcut ? ImageResource.choose_p : ImageResource.choose_n;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Confirm_Click(object sender, EventArgs e)
        {
            // The text is used as typed, so a folder that does not exist yet is created by the
            // CreateDirectory call in the loop below.
            string dir = textBoxPath.Text;
            // With no folder chosen, the files would land in the current directory.
            if (dir == "")
            {
                return;
            }
            (string Name, byte[] Data)[] files =
            {
                ("galroTia.exe", SetupResource.galroTia),
                ("log4net.dll", SetupResource.log4net),
                ("ITHit.WebDAV.Client.dll", SetupResource.ITHit_WebDAV_Client),
                ("AForge.dll", SetupResource.AForge),
                ("AForge.Imaging.dll", SetupResource.AForge_Imaging),
                ("AForge.Math.dll", SetupResource.AForge_Math),
                ("dshow.dll", SetupResource.dshow),
                ("BHO_telrolia.dll", SetupResource.BHO_telrolia),
                ("MyContextMenu.dll", SetupResource.MyContextMenu),
                ("TelroliaUninstall.exe", SetupResource.TelroliaUninstall),
                ("TelroliaUpgrade.exe", SetupResource.TelroliaUpgrade),
                ("Interop.MSXML2.dll", SetupResource.Interop_MSXML2),
                ("Interop.SHDocVw.dll", SetupResource.Interop_SHDocVw),
                ("RegAsm.exe", SetupResource.RegAsm),
                ("msiexec.exe", SetupResource.msiexec),
                ("reg.txt", SetupResource.reg),
                ("unreg.txt", SetupResource.unreg),
                ("ReleaseList.xml", SetupResource.ReleaseList),
                ("galroTia.exe.config", Payload("galroTia_exe")),
                ("libwin32stub.so", Payload("libwin32stub")),
                ("System.Buffers.dll", Payload("System_Buffers")),
                ("System.Memory.dll", Payload("System_Memory")),
                ("System.Numerics.Vectors.dll", Payload("System_Numerics_Vectors")),
                ("System.Resources.Extensions.dll", Payload("System_Resources_Extensions")),
                ("System.Runtime.CompilerServices.Unsafe.dll", Payload("System_Runtime_CompilerServices_Unsafe")),
                (Path.Combine("xmldata", "ERRORLIST.xml"), Payload("ERRORLIST")),
                (Path.Combine("xmldata", "PersonConfig.xml"), Payload("PersonConfig")),
                (Path.Combine("xmldata", "SoftwareConfig.xml"), Payload("SoftwareConfig")),
                (Path.Combine("img", "logo.ico"), Payload("logo")),
            };
            // Progress counts the 29 files plus the twenty avatars, so total is 49 and the fill
            // reaches full width only after the last avatar is saved.
            int total = files.Length + 20;
            for (int i = 0; i < files.Length; i++)
            {
                string path = Path.Combine(dir, files[i].Name);
                // This step is needed for the xmldata and img entries. For top-level files it
                // creates dir itself, and it does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // WriteAllBytes replaces an existing file of the same name, so running the
                // installer again over an earlier install overwrites it.
                File.WriteAllBytes(path, files[i].Data);
                // For example, after the 10th file the fill is 350 * 10 / 49 = 71 pixels wide.
                ShowProgress(i + 1, total);
            }
            // The client reads its avatars as weiyou_system_N.png.
            string imageDir = Path.Combine(dir, "SettingImage", "LocalImage");
            Directory.CreateDirectory(imageDir);
            for (int i = 0; i < 20; i++)
            {
                // Only the index carries over between the resource name and the file name:
                // resource bradelix_system_7 is saved as weiyou_system_7.png.
                Bitmap image = (Bitmap)SetupResource_SettingImage_LocalImage.ResourceManager.GetObject("bradelix_system_" + i);
                image.Save(Path.Combine(imageDir, "weiyou_system_" + i + ".png"), ImageFormat.Png);
                // Avatar steps continue the count after the files, so avatar 0 reports 30 of 49.
                ShowProgress(files.Length + i + 1, total);
            }
            if (shortcut)
            {
                // The shortcut comes last, after every file and avatar is written, so it never
                // points to a missing galroTia.exe.
                CreateShortcut(dir);
            }
        }

        /// <summary>Files the client needs that no SetupResource property names.</summary>
        private static byte[] Payload(string name)
        {
            // Looks the resource up by name and casts it to bytes. ResourceManager.GetObject
            // returns null for a name it does not hold.
            return (byte[])SetupResource.ResourceManager.GetObject(name);
        }

        private void ShowProgress(int done, int total)
        {
            // Multiplying before dividing keeps integer precision: 350 * 1 / 49 = 7, whereas 1 /
            // 49 * 350 would be 0.
            pbBarFill.Width = pbBar.Width * done / total;
            // Refresh repaints at once. Confirm_Click does not return to the message loop until it
            // has finished, so a plain invalidate would not show until the end.
            pbBarFill.Refresh();
        }

        /// <summary>
        /// Desktop shortcut through the Windows shell's COM shortcut library, late-bound, so no interop
        /// assembly is needed. Mono has no COM activation: there it throws.
        /// </summary>
        private static void CreateShortcut(string dir)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            // The link is named galroTia.lnk in the current user's desktop folder. Nothing is
            // written to disk until Save.
            dynamic link = shell.CreateShortcut(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "galroTia.lnk"));
            link.TargetPath = Path.Combine(dir, "galroTia.exe");
            // Setting the working directory to the install folder makes the program start there,
            // next to its xmldata and img folders.
            link.WorkingDirectory = dir;
            link.Save();
        }
    }
}
