/*
 * Shows the notice that follows a repair. The constructor fills in localized texts, widens the
 * reload button to fit its title, and hooks both the reload button and the title-bar close button
 * to refreshClose. refreshClose asks the owning GamePlayForm's tab header to reload every browser,
 * then disables the button and closes. ClearCacheForm opens this dialog with its own owner so that
 * the owner check can succeed.
 */
using GameBox.From;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// Shown after a repair; closing it by either button reloads the game when its owner is a
    /// GamePlayForm.
    /// </summary>
    public class ClearCacheFinishForm : BaseDialogForm
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label msgDetailLabel;
        private GameBox.UI.Custom.GameButton reloadButton;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClearCacheFinishForm()
        {
            // Must run first: it creates pictureBox1, msgDetailLabel and reloadButton, which the
            // lines below fill in and resize.
            InitializeComponent();
            this.Icon = GameResource.gameFormIcon();

            // The localized title also becomes the window caption and Name, replacing the
            // designer's values.
            this.titleLabel.Text = GameGlobal.localized("game_clear_cache");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            msgDetailLabel.Text = GameGlobal.localized("game_finish_reload_tips");
            reloadButton.title = GameGlobal.localized("game_reparied");
            // Widen the button to fit the localized title plus 10 px while keeping its right edge:
            // a 140 px title gives 150 px, so X moves from 262 to 234 and the edge stays at 384.
            int targetWidth = GameBox.Utils.FontUtils.GetStringLength(reloadButton.Font, reloadButton.title, 0) + 10;
            // The button only grows; a title narrower than the designer's 122 px leaves its size
            // and position unchanged.
            if (targetWidth > reloadButton.Width)
            {
                //右边界不动,要对坐标进行左移
                reloadButton.Location = new Point(reloadButton.Location.X - (targetWidth - reloadButton.Width),
                    reloadButton.Location.Y);
                //宽度增加
                reloadButton.Width = targetWidth;
            }
            reloadButton.MouseClick += refreshClose;
            // The title-bar close button is wired the same way, so dismissing from the title bar
            // also reloads.
            naviCloseButton.MouseClick += refreshClose;

            ScreenUtils.autoDirection(Controls);
            // The title-bar controls get their own direction pass alongside the form's controls.
            ScreenUtils.autoDirection(new List<Control>() { naviCloseButton, titleLabel, titlePictureBox});

        }

        /// <summary>
        /// One handler serves both buttons, so its behaviour does not depend on which was clicked;
        /// sender and e are not read.
        /// </summary>
        void refreshClose(object sender, MouseEventArgs e) 
        {
            // Any other owner, or none, only closes the dialog.
            if (Owner is GamePlayForm)
            {
                // The as cast cannot yield null here, because the is test just passed.
                GamePlayForm s = Owner as GamePlayForm;
                s.browserTabHeader.reloadAllBrowsers(true);
            }
            // Disabling before Close keeps the reload button from entering this handler a second
            // time while the form closes.
            this.reloadButton.Enabled = false;
            this.Close();
        }

        #region 代码生成  
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose and only if one exists,
            // then lets the base form release its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// 设计器支持所需的方法 - 不要 
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.msgDetailLabel = new System.Windows.Forms.Label();
            this.reloadButton = new GameBox.UI.Custom.GameButton();
            this.navigationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // titlePictureBox
            // 
            this.titlePictureBox.BackgroundImage = global::GameBox.Properties.Resources.dialiog_doctor_icon;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::GameBox.Properties.Resources.dialiog_doctor_finish;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(12, 73);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(38, 40);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // msgDetailLabel
            // 
            this.msgDetailLabel.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.msgDetailLabel.ForeColor = System.Drawing.Color.White;
            this.msgDetailLabel.Location = new System.Drawing.Point(56, 73);
            this.msgDetailLabel.Name = "msgDetailLabel";
            this.msgDetailLabel.Size = new System.Drawing.Size(309, 66);
            this.msgDetailLabel.TabIndex = 8;
            this.msgDetailLabel.Text = "点击完成后重新加载游戏";
            // 
            // reloadButton
            // 
            this.reloadButton.BackColor = System.Drawing.Color.Transparent;
            this.reloadButton.font = null;
            this.reloadButton.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.reloadButton.Location = new System.Drawing.Point(262, 186);
            this.reloadButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.reloadButton.Name = "reloadButton";
            this.reloadButton.normalImage = global::GameBox.Properties.Resources.dialog_finish_button_normal;
            this.reloadButton.overImage = global::GameBox.Properties.Resources.dialog_finish_button_enter;
            this.reloadButton.pressImage = global::GameBox.Properties.Resources.dialog_finish_button_press;
            this.reloadButton.Size = new System.Drawing.Size(122, 30);
            this.reloadButton.TabIndex = 9;
            this.reloadButton.title = "修复成功";
            this.reloadButton.titleColor = System.Drawing.Color.White;
            // 
            // ClearCacheFinishForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.ClientSize = new System.Drawing.Size(398, 228);
            this.Controls.Add(this.reloadButton);
            this.Controls.Add(this.msgDetailLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.msgDetailLabel, 0);
            this.Controls.SetChildIndex(this.reloadButton, 0);
            this.navigationPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
