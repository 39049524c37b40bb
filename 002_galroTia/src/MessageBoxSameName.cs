/*
 * Shows a dialog saying that a file with the given name already exists, and records whether the
 * user picked overwrite or rename. The constructor builds the controls and reads the screen's
 * horizontal DPI. OnLoad may then shrink the font. The Load handler fills the title, prompt and
 * button captions from the galroTia.Resource strings for the thread's culture, and shows the
 * passed name. Each button stores its code in retvalue and closes the form.
 */
namespace galroTia;

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Data;


/// <summary>
/// Dialog shown when a file with the same name exists; the caller reads retvalue after it closes to
/// choose between overwrite and rename.
/// </summary>
public class MessageBoxSameName : Form
{
    /// <summary>
    /// Set once in the constructor and read only by the Load handler, which copies it into label2.
    /// </summary>
    private string psamename;
    public static ResourceManager GetCurrentCulture()
    {
        // This changes the culture of the calling thread, which the strings are looked up in, and
        // it stays changed after the dialog closes.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.InstalledUICulture.Name);
        ResourceManager rm = new ResourceManager("galroTia.Resource", Assembly.GetExecutingAssembly());
        return rm;
    }
    /// <summary>
    /// Field initializers run before the constructor body, so the culture is already switched when
    /// InitializeComponent runs.
    /// </summary>
    private ResourceManager pResource = GetCurrentCulture();
    private ResourceManager imageResource = new ResourceManager("galroTia.ImagesResource", Assembly.GetExecutingAssembly());
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button BtnOverWrite;
    private System.Windows.Forms.Button BtnReName;
    public static int MSG_OVERWRITE = 1;
    public static int MSG_RENAME = 2;
    /// <summary>
    /// Stays 0 when the dialog is closed without a button, so callers must handle a value that is
    /// neither MSG_OVERWRITE nor MSG_RENAME.
    /// </summary>
    public int retvalue = 0;
    private float Dpi = 0;
    public MessageBoxSameName(string samename)
    {
      
        InitializeComponent();
        psamename = samename;
        // Graphics for the whole screen, disposed right away. For example, DpiX is 120 on a
        // display scaled to 125%, which makes OnLoad shrink the font.
        using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
        {
            Dpi = g.DpiX;
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        // Any DPI other than 96 drops the font to 7 points. It is set before base.OnLoad so the
        // Load handler lays out text at the new size.
        if (Dpi != 96)
        {
            this.Font = new Font(this.Font.FontFamily, (float)7);
        }
        base.OnLoad(e);
    }


    /// <summary>
    /// Wired to BtnOverWrite in InitializeComponent, despite its name.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        retvalue = MSG_OVERWRITE;
        Close();
    }

    /// <summary>
    /// Wired to BtnReName in InitializeComponent.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        retvalue = MSG_RENAME;
        Close();
    }

    private void MessageBoxSameName_Load(object sender, EventArgs e)
    {
        // Lookups use CurrentCulture, which GetCurrentCulture set, rather than CurrentUICulture.
        // These captions replace the designer's default text.
        this.Text = pResource.GetString("ReNameConfirm", Thread.CurrentThread.CurrentCulture);
        label1.Text = pResource.GetString("SameNametip", Thread.CurrentThread.CurrentCulture);
        label2.Text = psamename;
        BtnReName.Text = pResource.GetString("ReName", Thread.CurrentThread.CurrentCulture);
        BtnOverWrite.Text = pResource.GetString("OverWrite", Thread.CurrentThread.CurrentCulture);
    }

    /// <summary>
    /// 清理所有正在使用的资源。
    /// </summary>
    /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The picture comes from this form's own resources through ComponentResourceManager, not from
    /// pResource or imageResource.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageBoxSameName));
      this.label1 = new System.Windows.Forms.Label();
      this.BtnOverWrite = new System.Windows.Forms.Button();
      this.BtnReName = new System.Windows.Forms.Button();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.label2 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(105, 18);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(89, 12);
      this.label1.TabIndex = 0;
      this.label1.Text = "检测到同名文件";
      // 
      // BtnOverWrite
      // 
      this.BtnOverWrite.Location = new System.Drawing.Point(150, 74);
      this.BtnOverWrite.Name = "BtnOverWrite";
      this.BtnOverWrite.Size = new System.Drawing.Size(75, 23);
      this.BtnOverWrite.TabIndex = 1;
      this.BtnOverWrite.Text = "覆盖";
      this.BtnOverWrite.UseVisualStyleBackColor = true;
      this.BtnOverWrite.Click += new System.EventHandler(this.button1_Click);
      // 
      // BtnReName
      // 
      this.BtnReName.Location = new System.Drawing.Point(32, 72);
      this.BtnReName.Name = "BtnReName";
      this.BtnReName.Size = new System.Drawing.Size(75, 23);
      this.BtnReName.TabIndex = 1;
      this.BtnReName.Text = "重命名";
      this.BtnReName.UseVisualStyleBackColor = true;
      this.BtnReName.Click += new System.EventHandler(this.button2_Click);
      // 
      // pictureBox1
      // 
      this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(57, 2);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(62, 45);
      this.pictureBox1.TabIndex = 2;
      this.pictureBox1.TabStop = false;
      // 
      // label2
      // 
      this.label2.BackColor = System.Drawing.Color.Transparent;
      this.label2.Location = new System.Drawing.Point(1, 39);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(250, 23);
      this.label2.TabIndex = 3;
      this.label2.Text = "label2";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // MessageBoxSameName
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(250, 107);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.BtnReName);
      this.Controls.Add(this.BtnOverWrite);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MessageBoxSameName";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "确认";
      this.TopMost = true;
      this.Load += new System.EventHandler(this.MessageBoxSameName_Load);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    private System.ComponentModel.IContainer components = null;
    private PictureBox pictureBox1;
    private Label label2;

}
