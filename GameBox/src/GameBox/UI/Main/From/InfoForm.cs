using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GameBox.Properties;
using GameBox.UI.Custom;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 通用信息显示，目前只显示消息，与游戏提示
    /// </summary>
    public class InfoForm : BaseDialogForm
    {
        private Label messageLabel;

        private GameButton confirmButton;

        private PictureBox warningPictureBox;

        private IContainer components = null;

        /// <summary>
        /// warning keeps the content icon and adds a tips icon to the title bar. confirmAction runs
        /// only on a left click of the confirm button.
        /// </summary>
        public InfoForm(String title, String message, Boolean warning = false, Action confirmAction = null)
        {
            InitializeComponent();

            Icon = GameResource.gameFormIcon();
            titleLabel.Text = title;
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            confirmButton.title = GameGlobal.localized("game_confirm");
            // For example, a 70 px text gives 80, which is wider than the 64 px button. The button
            // grows by 16 and moves 16 left, so its right edge stays at 379.
            int stringLength = FontUtils.GetStringLength(confirmButton.Font, confirmButton.title) + 10;
            // The same widening as ConfirmCloseForm: text width plus 10 px, with the right edge
            // kept in place.
            if (stringLength > confirmButton.Width)
            {
                confirmButton.Location = new Point(confirmButton.Location.X - (stringLength - confirmButton.Width), confirmButton.Location.Y);
                confirmButton.Width = stringLength;
            }

            messageLabel.Text = message;

            // Without the icon, the message starts at x = 20 and its width is the form width minus
            // 40, leaving 20 px on each side.
            if (!warning)
            {
                Controls.Remove(warningPictureBox);
                messageLabel.Location = new Point(20, messageLabel.Location.Y);
                messageLabel.Size = new Size(Size.Width - 40, messageLabel.Size.Height);
            }
            else
            {
                // The title icon is 12×12 only for warnings. Otherwise it keeps 16×16, which gives
                // a top of 7.
                titlePictureBox.Size = new Size(12, 12);
                titlePictureBox.BackgroundImage = Resources.dialog_tips_navi_icon;
            }

            // The icon is centred vertically in the navigation panel; a 30 px panel and the 12 px
            // icon give a top of 9.
            int titleVertical = (navigationPanel.Height - titlePictureBox.Height) / 2;
            titlePictureBox.Location = new Point(titlePictureBox.Location.X, titleVertical);

            // For example, a label 20 px high gets a top of 5.
            titleVertical = (navigationPanel.Height - titleLabel.Height) / 2;
            // The title sits 5 px to the right of the icon, so it follows the icon's size set
            // above.
            titleLabel.Location = new Point(titlePictureBox.Location.X + titlePictureBox.Width + 5, titleVertical);

            confirmButton.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The callback runs before the dialog closes and is disposed.
                    if (confirmAction != null) confirmAction();
                    Close();
                    base.Dispose();
                }
            };

            ScreenUtils.autoDirection(Controls);
            // Controls holds only direct children. The title bar's controls sit inside the
            // navigation panel, so they are passed separately.
            ScreenUtils.autoDirection(new List<Control> { naviCloseButton, titleLabel, titlePictureBox });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.confirmButton = new GameButton();
            this.warningPictureBox = new PictureBox();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            ((ISupportInitialize)(this.warningPictureBox)).BeginInit();
            this.SuspendLayout();
            //
            // messageLabel
            //
            this.messageLabel.Font = new Font("Microsoft YaHei UI", 10F);
            this.messageLabel.ForeColor = Color.White;
            this.messageLabel.Location = new Point(62, 63);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(315, 108);
            this.messageLabel.TabIndex = 3;
            this.messageLabel.Text = "Tips conetnt conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt  conetnt ";
            //
            // confirmButton
            //
            this.confirmButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.confirmButton.BackColor = Color.Transparent;
            this.confirmButton.font = null;
            this.confirmButton.Font = new Font("Microsoft YaHei UI", 10F);
            this.confirmButton.ForeColor = Color.Transparent;
            this.confirmButton.Location = new Point(315, 185);
            this.confirmButton.Margin = new Padding(4, 5, 4, 5);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.normalImage = Resources.dialog_confirm_button_normal;
            this.confirmButton.overImage = Resources.dialog_confirm_button_enter;
            this.confirmButton.pressImage = Resources.dialog_confirm_button_press;
            this.confirmButton.Size = new Size(64, 30);
            this.confirmButton.TabIndex = 4;
            this.confirmButton.title = "确定";
            this.confirmButton.titleColor = Color.White;
            //
            // warningPictureBox
            //
            this.warningPictureBox.BackgroundImage = Resources.dialog_tips_content_icon;
            this.warningPictureBox.BackgroundImageLayout = ImageLayout.Stretch;
            this.warningPictureBox.Location = new Point(20, 59);
            this.warningPictureBox.Name = "warningPictureBox";
            this.warningPictureBox.Size = new Size(30, 30);
            this.warningPictureBox.TabIndex = 5;
            this.warningPictureBox.TabStop = false;
            //
            // InfoForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(37, 37, 37);
            this.ClientSize = new Size(398, 228);
            this.Controls.Add(this.warningPictureBox);
            this.Controls.Add(this.confirmButton);
            this.Controls.Add(this.messageLabel);
            this.Name = "InfoForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.messageLabel, 0);
            this.Controls.SetChildIndex(this.confirmButton, 0);
            this.Controls.SetChildIndex(this.warningPictureBox, 0);
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            ((ISupportInitialize)(this.warningPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
