using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GameBox.Properties;
using GameBox.TabControl;
using GameBox.UI.Custom;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;
using GalnoTia.utlis.entities;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 关闭游戏提示
    /// </summary>
    public class ConfirmCloseForm : BaseDialogForm
    {
        /** 关闭时，移除标识性tabItem */
        public BrowserTabHeader browserTabHeader;

        public TabHeader tabHeader;

        /** 容器 */
        private Panel operationPanel;

        /** 不再提示 */
        private CheckBox remindCheckBox;

        /** 确定按钮 */
        private GameButton confirmButton;

        /** 取消按钮 */
        private GameButton cancelButton;

        /** 提示文本 */
        private Label msgDetailLabel;

        private IContainer components = null;

        public ConfirmCloseForm()
        {
            InitializeComponent();

            Icon = GameResource.gameFormIcon();
            titleLabel.Text = GameGlobal.localized("game_tips");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            msgDetailLabel.Text = GameGlobal.localized("game_leave_tips");
            remindCheckBox.Text = GameGlobal.localized("game_leave_dont_again");

            //
            // 设置按钮自动拉伸
            //
            cancelButton.title = GameGlobal.localized("game_cancel");
            // The button is widened to the text width plus 10 px and moved left by the same
            // amount, so its right edge stays put. For example, a 75 px button with 80 px of text
            // becomes 90 px wide and moves from X 314 to 299.
            int stringLength = FontUtils.GetStringLength(cancelButton.Font, cancelButton.title) + 10;
            int diffLength = 0;
            if (stringLength > cancelButton.Width)
            {
                diffLength = stringLength - cancelButton.Width;
                cancelButton.Location = new Point(cancelButton.Location.X - diffLength, cancelButton.Location.Y);
                cancelButton.Width = stringLength;
            }

            confirmButton.title = GameGlobal.localized("game_confirm");
            stringLength = FontUtils.GetStringLength(confirmButton.Font, confirmButton.title) + 10;
            if (stringLength > confirmButton.Width)
            {
                // The growth is added to what the cancel button already grew, so confirm moves
                // left by both and stays clear of it. If cancel grew 15 px and confirm needs 20 px
                // more, confirm moves 35 px; if confirm fits, it still moves the 15 px.
                diffLength += stringLength - confirmButton.Width;
                confirmButton.Width = stringLength;
            }
            confirmButton.Location = new Point(confirmButton.Location.X - diffLength, confirmButton.Location.Y);

            // The check box is measured by its own text, and only its growth widens the form.
            stringLength = FontUtils.GetStringLength(remindCheckBox.Font, remindCheckBox.Text) + 10;
            if (stringLength > remindCheckBox.Width)
            {
                diffLength += stringLength - remindCheckBox.Width;
                remindCheckBox.Width = stringLength;
            }

            // The form only ever gets wider from this layout code, never narrower.
            if (diffLength > 0) Width += diffLength;

            // The $replace placeholder in the localized text is filled in with the game name, so
            // translations can put the name anywhere in the sentence.
            msgDetailLabel.Text = msgDetailLabel.Text.Replace("$replace", GameGlobal.share.gameConfig.gameName);

            cancelButton.MouseClick += delegate
            {
                Close();
            };

            confirmButton.MouseClick += delegate
            {
                //从全局登录列表中删除当前标签登录的非主账户
                if (tabHeader != null && tabHeader.loginUser != null)
                {
                    // Only the first entry with this tab's username is removed. The main account
                    // is never removed, and the break right after RemoveAt keeps the index valid.
                    List<LoginUser> allLoginUsers = GameGlobal.share.loginAllUsers;
                    for (int i = 0; i < allLoginUsers.Count; i++)
                    {
                        //如果不是主账户且该userName存在
                        if (AccountManage.getInstance().m_MainUser.username != tabHeader.loginUser.username && allLoginUsers[i].username == tabHeader.loginUser.username)
                        {
                            allLoginUsers.RemoveAt(i);
                            break;
                        }
                    }
                }
                var playForm = Owner as GameBox.From.GamePlayForm;

                // "Don't ask again" is remembered only by the file existing; nothing is written
                // into it.
                if (remindCheckBox.Checked)
                {
                    string closeGamePath = GameGlobal.share.gameConfig.closeGameCachePath();
                    if (!File.Exists(closeGamePath))
                    {
                        // The folder is created first because FileStream will not create missing
                        // directories.
                        string dirPath = Path.GetDirectoryName(closeGamePath);
                        if (!Directory.Exists(dirPath))
                        {
                            Directory.CreateDirectory(dirPath);
                        }
                        FileStream s = new FileStream(closeGamePath, FileMode.Create, FileAccess.ReadWrite);
                        s.Close();
                    }

                }

                //关闭记录中的用户 
                if (browserTabHeader != null && tabHeader != null)
                {
                    browserTabHeader.removeTabItem(tabHeader);
                }
                else
                {
                    playForm.Close();
                }

                Close();
            };

            // Controls lists direct children only, so the panel's buttons and the navigation
            // controls need their own calls.
            ScreenUtils.autoDirection(Controls);
            ScreenUtils.autoDirection(operationPanel.Controls);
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
            this.operationPanel = new Panel();
            this.cancelButton = new GameButton();
            this.confirmButton = new GameButton();
            this.remindCheckBox = new CheckBox();
            this.msgDetailLabel = new Label();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            this.operationPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // operationPanel
            //
            this.operationPanel.BackColor = Color.FromArgb(37, 37, 37);
            this.operationPanel.Controls.Add(this.cancelButton);
            this.operationPanel.Controls.Add(this.confirmButton);
            this.operationPanel.Controls.Add(this.remindCheckBox);
            this.operationPanel.Dock = DockStyle.Bottom;
            this.operationPanel.Location = new Point(0, 138);
            this.operationPanel.Name = "operationPanel";
            this.operationPanel.Size = new Size(398, 40);
            this.operationPanel.TabIndex = 4;
            //
            // cancelButton
            //
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancelButton.BackColor = Color.Transparent;
            this.cancelButton.font = null;
            this.cancelButton.Font = new Font("Microsoft YaHei UI", 10F);
            this.cancelButton.Location = new Point(314, 5);
            this.cancelButton.Margin = new Padding(4, 5, 4, 5);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.normalImage = Resources.dialog_cancle_button_normal;
            this.cancelButton.overImage = Resources.dialog_cancle_button_enter;
            this.cancelButton.pressImage = Resources.dialog_cancle_button_press;
            this.cancelButton.Size = new Size(75, 30);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.title = "取消";
            this.cancelButton.titleColor = Color.White;
            //
            // confirmButton
            //
            this.confirmButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.confirmButton.BackColor = Color.Transparent;
            this.confirmButton.font = null;
            this.confirmButton.Font = new Font("Microsoft YaHei UI", 10F);
            this.confirmButton.Location = new Point(234, 5);
            this.confirmButton.Margin = new Padding(4, 5, 4, 5);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.normalImage = Resources.dialog_confirm_button_normal;
            this.confirmButton.overImage = Resources.dialog_confirm_button_enter;
            this.confirmButton.pressImage = Resources.dialog_confirm_button_press;
            this.confirmButton.Size = new Size(75, 30);
            this.confirmButton.TabIndex = 1;
            this.confirmButton.title = "确认";
            this.confirmButton.titleColor = Color.White;
            //
            // remindCheckBox
            //
            this.remindCheckBox.AutoSize = true;
            this.remindCheckBox.Font = new Font("Microsoft YaHei UI", 10F);
            this.remindCheckBox.ForeColor = Color.White;
            this.remindCheckBox.Location = new Point(12, 9);
            this.remindCheckBox.Name = "remindCheckBox";
            this.remindCheckBox.Size = new Size(84, 24);
            this.remindCheckBox.TabIndex = 0;
            this.remindCheckBox.Text = "不再提示";
            this.remindCheckBox.UseVisualStyleBackColor = true;
            //
            // msgDetailLabel
            //
            this.msgDetailLabel.Font = new Font("Microsoft YaHei UI", 10F);
            this.msgDetailLabel.ForeColor = Color.White;
            this.msgDetailLabel.Location = new Point(13, 49);
            this.msgDetailLabel.Name = "msgDetailLabel";
            this.msgDetailLabel.Size = new Size(370, 73);
            this.msgDetailLabel.TabIndex = 9;
            this.msgDetailLabel.Text = "关闭后游戏即将结，是否确认关闭？";
            //
            // ConfirmCloseForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(50, 50, 50);
            this.ClientSize = new Size(398, 178);
            this.Controls.Add(this.msgDetailLabel);
            this.Controls.Add(this.operationPanel);
            this.Name = "ConfirmCloseForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.operationPanel, 0);
            this.Controls.SetChildIndex(this.msgDetailLabel, 0);
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            this.operationPanel.ResumeLayout(false);
            this.operationPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
