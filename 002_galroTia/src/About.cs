/*
 * Fixed About dialog: the title comes from MainForm's current-culture resources, the label shows
 * the product name and version, and OK is the accept button that closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace galroTia
{
    /// <summary>
    /// 关于
    /// </summary>
    public class About : Form
    {
        private Label labName;
        private Button BtnOK;

        public About()
        {
            InitializeComponent();
            this.Text = MainForm.GetCurrentCulture().GetString("formname");
            labName.Text = Application.ProductName + " " + Application.ProductVersion;
        }

        private void InitializeComponent()
        {
            this.labName = new Label();
            this.BtnOK = new Button();
            this.SuspendLayout();
            this.labName.Location = new Point(20, 20);
            this.labName.Name = "labName";
            this.labName.Size = new Size(260, 40);
            this.BtnOK.DialogResult = DialogResult.OK;
            this.BtnOK.Location = new Point(105, 70);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new Size(90, 26);
            this.BtnOK.Text = "OK";
            this.AcceptButton = this.BtnOK;
            this.ClientSize = new Size(300, 110);
            this.Controls.Add(this.labName);
            this.Controls.Add(this.BtnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
