/*
 * A fixed 202 by 12 pixel progress bar built from two PictureBoxes inside a panel. pb_down is the
 * full-width track, and pb_up, drawn on top with the designer image, grows with the percentage.
 * Init resizes and re-parents both boxes on every call, and the constructor calls it with 20, so a
 * new control shows 20 percent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace galroTia.TelroliaControl
{
    /// <summary>
    /// 自定义进度条控件
    /// </summary>
    public class TelroliaProcessBarNonetxt : System.Windows.Forms.UserControl
    {
        #region 声明控件
        //盛放图片的底色容器
        public System.Windows.Forms.PictureBox pb_down;
        //显示百分比的上层图片
        public System.Windows.Forms.PictureBox pb_up;

        //图片的父控件：panel
        private System.Windows.Forms.Panel panel1;
        #endregion

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelroliaProcessBarNonetxt));
            this.pb_down = new System.Windows.Forms.PictureBox();
            this.pb_up = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pb_down)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_up)).BeginInit();
            this.SuspendLayout();
            // 
            // pb_down
            // 
            this.pb_down.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.pb_down.Location = new System.Drawing.Point(31, 31);
            this.pb_down.Name = "pb_down";
            this.pb_down.Size = new System.Drawing.Size(198, 8);
            this.pb_down.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_down.TabIndex = 3;
            this.pb_down.TabStop = false;
            // 
            // pb_up
            // 
            this.pb_up.Image = ((System.Drawing.Image)(resources.GetObject("pb_up.Image")));
            this.pb_up.Location = new System.Drawing.Point(31, 58);
            this.pb_up.Name = "pb_up";
            this.pb_up.Size = new System.Drawing.Size(198, 8);
            this.pb_up.TabIndex = 2;
            this.pb_up.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(202, 12);
            this.panel1.TabIndex = 4;
            // 
            // TelroliaProcessBarNonetxt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pb_up);
            this.Controls.Add(this.pb_down);
            this.Name = "TelroliaProcessBarNonetxt";
            this.Size = new System.Drawing.Size(267, 100);
            ((System.ComponentModel.ISupportInitialize)(this.pb_down)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_up)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 构造进度条控件
        /// </summary>
        public TelroliaProcessBarNonetxt()
        {
            // 此调用是 Windows 窗体设计器所必需的。
            InitializeComponent();
            Init(20);
        }
        /// <summary>
        /// 显示进度条方法
        /// </summary>
        /// <param name="pPercent"></param>
        public void Init(double pPercent)
        {
            this.Width = 202;
            this.Height = 12;
            // Negative values leave the bar unchanged and values above 100 are capped. pb_up's
            // width is percent / 100 * 200, so 45 gives 90 px and 100 gives 200 px inside the 202
            // px track.
            if (pPercent >= 0)
            {
                if (pPercent > 100)
                {
                    pPercent = 100;
                }
                this.pb_down.Width = 202;
                this.pb_up.Width = Convert.ToInt32(((pPercent / 100) * 200));
                // Both boxes move into panel1 at (1, 1) so they overlap, and BringToFront keeps
                // pb_up drawn above the track.
                this.pb_down.Parent = this.panel1;
                this.pb_up.Parent = this.panel1;
                this.pb_down.Location = new Point(1, 1);
                this.pb_up.Location = new Point(1, 1);
                this.pb_up.BringToFront();
            }
        }
    }
}
