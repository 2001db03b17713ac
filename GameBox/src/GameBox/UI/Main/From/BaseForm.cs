/*
 * Provides a base window on top of ModernUIForm with white background, black border and shadow, a
 * fixed 1278×718 client size and centered startup. Derived forms can attach navigation_MouseDown
 * to any bar so a left-button press drags the whole window through the native move loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NetDimension.WinForm;

namespace GameBox.UI.Main.From
{
    public class BaseForm : ModernUIForm
    {
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        public const int WM_SYSCOMMAND = 0x0112;

        public const int SC_MOVE = 0xF010;

        public const int HTCAPTION = 0x0002;

        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>Drags the window by the bar that was pressed with the left button.</summary>
        protected void navigation_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // Mouse capture is released first so the system move loop, not the pressed control,
            // receives the following mouse input.
            ReleaseCapture();
            // 0xF010 + 0x0002 gives 0xF012, which asks Windows to move the window as if its
            // caption were being dragged.
            SendMessage(Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }

        ///<summary>
        ///必需的设计器变量。
        ///</summary>
        private System.ComponentModel.IContainer components = null;


        public BaseForm()
        {
            InitializeComponent();

            // The title is copied from Name as it stands once InitializeComponent has run.
            this.Text = this.Name;
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is created in InitializeComponent, so it is null only if
            // disposal happens before that runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BorderColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.ShadowColor = Color.FromArgb(0, 0, 0);
            this.ClientSize = new System.Drawing.Size(1278, 718);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        }

        #endregion
    }
}
