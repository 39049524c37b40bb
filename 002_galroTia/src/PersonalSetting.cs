/*
 * Shows a dialog of twenty built-in avatar tiles and an import button. Either choice writes the
 * chosen picture as CurrentImage.png in the saving folder, then closes the dialog with OK. The two
 * public properties start from the stored configuration. A caller that reads them after the dialog
 * closes gets either the earlier values or the new choice. The new choice is a tile number with
 * IsImportPict false, or an empty PictID with IsImportPict true.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using galroTia.Common;

namespace galroTia
{
    /// <summary>
    /// 修改头像：选择系统头像之一，或导入图片。所选头像存为 CurrentImage.png
    /// </summary>
    public class PersonalSetting : Form
    {
        private string ImagePath = Application.StartupPath + "\\SettingImage\\LocalImage";
        private string SavingPath = Application.StartupPath + "\\SettingImage\\CurrentImage";
        private FlowLayoutPanel panelImages;
        private Button BtnImport;
        private OpenFileDialog openFileDialog;

        /// <summary>
        /// 是否导入的图片
        /// </summary>
        public bool IsImportPict { get; private set; }
        /// <summary>
        /// 系统头像编号
        /// </summary>
        public string PictID { get; private set; }

        public PersonalSetting()
        {
            InitializeComponent();
            // Closing without a choice keeps the current avatar.
            ConfigHelper configHelper = new ConfigHelper();
            // Picturetype "1" marks an imported picture; any other value reads as a built-in
            // avatar.
            IsImportPict = configHelper.ReadAppSetting("PersonConfig", "Picturetype") == "1";
            PictID = configHelper.ReadAppSetting("PersonConfig", "PictureID");
            for (int i = 0; i < 20; i++)
            {
                PictureBox pb = new PictureBox();
                pb.Size = new Size(48, 48);
                pb.SizeMode = PictureBoxSizeMode.StretchImage;
                pb.Cursor = Cursors.Hand;
                // The tag carries the tile index, 0 to 19, which the click handler turns back into
                // the file name: tile 7 copies weiyou_system_7.png.
                pb.Tag = i.ToString();
                pb.Image = PublicCommon.OpenImageWithFileStream(ImagePath + "\\weiyou_system_" + i + ".png");
                pb.Click += new EventHandler(pbSystem_Click);
                panelImages.Controls.Add(pb);
            }
        }

        private void InitializeComponent()
        {
            this.panelImages = new FlowLayoutPanel();
            this.BtnImport = new Button();
            this.openFileDialog = new OpenFileDialog();
            this.SuspendLayout();
            this.panelImages.Location = new Point(10, 10);
            this.panelImages.Name = "panelImages";
            this.panelImages.Size = new Size(280, 220);
            this.BtnImport.Location = new Point(190, 240);
            this.BtnImport.Name = "BtnImport";
            this.BtnImport.Size = new Size(100, 26);
            this.BtnImport.Text = "Import...";
            this.BtnImport.Click += new EventHandler(this.BtnImport_Click);
            this.openFileDialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
            this.ClientSize = new Size(300, 276);
            this.Controls.Add(this.panelImages);
            this.Controls.Add(this.BtnImport);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PersonalSetting";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Avatar";
            this.ResumeLayout(false);
        }

        private void pbSystem_Click(object sender, EventArgs e)
        {
            PictID = ((PictureBox)sender).Tag.ToString();
            // CreateDirectory does nothing when the folder already exists, so repeated choices
            // don't fail here.
            Directory.CreateDirectory(SavingPath);
            // Overwrite is true, so a second choice replaces the earlier CurrentImage.png instead
            // of throwing.
            File.Copy(ImagePath + "\\weiyou_system_" + PictID + ".png", SavingPath + "\\CurrentImage.png", true);
            IsImportPict = false;
            // Setting DialogResult on a modal form closes it and hands that result back to
            // ShowDialog's caller.
            this.DialogResult = DialogResult.OK;
        }

        private void BtnImport_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            // The picture is re-encoded as PNG whatever its source format, so a .jpg import still
            // lands as CurrentImage.png. FileMode.Create truncates any earlier file first.
            using (Image image = PublicCommon.OpenImageWithFileStream(openFileDialog.FileName))
            {
                Directory.CreateDirectory(SavingPath);
                using (FileStream fs = new FileStream(SavingPath + "\\CurrentImage.png", FileMode.Create))
                {
                    image.Save(fs, ImageFormat.Png);
                }
            }
            // An imported picture has no tile number, so PictID is cleared.
            PictID = "";
            IsImportPict = true;
            this.DialogResult = DialogResult.OK;
        }
    }
}
