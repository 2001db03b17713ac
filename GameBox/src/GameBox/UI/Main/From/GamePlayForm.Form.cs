using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GameBox.Handler;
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
        private Panel oprationPanel;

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
            ScreenUtils.autoDirection(oprationPanel.Controls);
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
            this.oprationPanel = new Panel();
            this.cancelButton = new GameButton();
            this.confirmButton = new GameButton();
            this.remindCheckBox = new CheckBox();
            this.msgDetailLabel = new Label();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((ISupportInitialize)(this.naviBckgroundPictureBox)).BeginInit();
            this.naviBckgroundPictureBox.SuspendLayout();
            this.oprationPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // oprationPanel
            //
            this.oprationPanel.BackColor = Color.FromArgb(37, 37, 37);
            this.oprationPanel.Controls.Add(this.cancelButton);
            this.oprationPanel.Controls.Add(this.confirmButton);
            this.oprationPanel.Controls.Add(this.remindCheckBox);
            this.oprationPanel.Dock = DockStyle.Bottom;
            this.oprationPanel.Location = new Point(0, 138);
            this.oprationPanel.Name = "oprationPanel";
            this.oprationPanel.Size = new Size(398, 40);
            this.oprationPanel.TabIndex = 4;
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
            this.Controls.Add(this.oprationPanel);
            this.Name = "ConfirmCloseForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.oprationPanel, 0);
            this.Controls.SetChildIndex(this.msgDetailLabel, 0);
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((ISupportInitialize)(this.naviBckgroundPictureBox)).EndInit();
            this.naviBckgroundPictureBox.ResumeLayout(false);
            this.naviBckgroundPictureBox.PerformLayout();
            this.oprationPanel.ResumeLayout(false);
            this.oprationPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// 多账户
    /// </summary>
    public class AddAccountsForm : Form
    {
        public ChromiumWebBrowser browser;

        public TabHeader tabHeader;

        public GameBox.From.GamePlayForm gamePlayForm;

        private PictureBox pictureBox1;

        private GameButton addAccountsCloseBtn;

        private PictureBox pictureBox2;

        private Label multiAccountsLabel;

        private IContainer components = null;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="tabHeader">游戏tabheader</param>
        public AddAccountsForm(TabHeader tabHeader)
        {
            InitializeComponent();

            // The label is parented to the banner picture so its transparent background shows the
            // banner. From here on its Location is relative to pictureBox1.
            multiAccountsLabel.Parent = pictureBox1;

            Icon = GameResource.gameFormIcon();

            multiAccountsLabel.Text = GameGlobal.localized("game_multiple_accounts");
            gamePlayForm = GameGlobal.share.gamePlayForm;
            this.tabHeader = tabHeader;
            registerEvents();


            ScreenUtils.autoDirection(new List<Control> { multiAccountsLabel, pictureBox2, addAccountsCloseBtn });
        }

        /// <summary>
        /// 事件
        /// </summary>
        private void registerEvents()
        {
            // Only a left click closes. It removes the tab selected at that moment, which is not
            // necessarily the tabHeader given to the constructor.
            addAccountsCloseBtn.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    BrowserTabHeader browserTabHeader = this.gamePlayForm.browserTabHeader;
                    browserTabHeader.removeTabItem(browserTabHeader.seletedTabHeader());
                    Close();
                    base.Dispose();
                }
            };
        }

        /// <summary>
        /// The colour is packed as 0xAARRGGBB. For example, A=255, R=G=B=50 gives 0xFF323232.
        /// </summary>
        public static uint ColorToUInt(Color color)
        {
            return (uint)((color.A << 24) | (color.R << 16) |
              (color.G << 8) | (color.B << 0));
        }
        private void AddAccountsForm_Load(object sender, EventArgs e)
        {
            showAccountForm();

        }

        /// <summary>
        /// 显示帐号表单
        /// </summary>
        private void showAccountForm()
        {
            // Both Load and OnShown call this method, so any earlier browser is taken off the form
            // and disposed before a new one is added.
            if (browser != null && this.Controls.Contains(browser))
            {
                this.Controls.Remove(browser);
                browser.Dispose();
            }
            browser = new ChromiumWebBrowser(GameGlobal.share.gameConfig.accountsUrl());
            // 0xFF323232 is an opaque (50, 50, 50), packed the same way as ColorToUInt.
            browser.BrowserSettings.BackgroundColor = 0xFF323232u;
            browser.LifeSpanHandler = new FormBrowersLifeSpanHandler(this, true);
            var ops = BindingOptions.DefaultBinder;
            // With camel-casing off, the page calls the bridge's members by their C# names exactly
            // as written.
            ops.CamelCaseJavascriptNames = false;
            browser.JavascriptObjectRepository.Register("external", new AddAccountsBridge(this, browser, tabHeader), false, ops);
            browser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            // The browser sits below the 30 px title strip; 680×420 fills the rest of the 680×450
            // client area.
            browser.Location = new Point(0, 30);
            browser.Size = new Size(680, 420);
            Thread.Sleep(500);
            this.Controls.Add(browser);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            showAccountForm();


        }

        private void addAccountsCloseBtn_Click(object sender, EventArgs e)
        {


        }

        private void addAccountsCloseBtn_Load(object sender, EventArgs e)
        {

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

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
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.multiAccountsLabel = new Label();
            this.addAccountsCloseBtn = new GameButton();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            //
            // pictureBox1
            //
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.BackgroundImage = Resources.dialog_navi_background;
            this.pictureBox1.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox1.Location = new Point(-2, -4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(680, 35);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new EventHandler(this.pictureBox1_Click);
            //
            // pictureBox2
            //
            this.pictureBox2.Image = Resources.navi_company_icon;
            this.pictureBox2.Location = new Point(8, 4);
            this.pictureBox2.Margin = new Padding(3, 5, 3, 3);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(27, 27);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            //
            // multiAccountsLabel
            //
            this.multiAccountsLabel.AutoSize = true;
            this.multiAccountsLabel.BackColor = Color.Transparent;
            this.multiAccountsLabel.Font = new Font("微软雅黑", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.multiAccountsLabel.ForeColor = SystemColors.ControlLightLight;
            this.multiAccountsLabel.Location = new Point(57, 8);
            this.multiAccountsLabel.Name = "multiAccountsLabel";
            this.multiAccountsLabel.Size = new Size(294, 20);
            this.multiAccountsLabel.TabIndex = 4;
            this.multiAccountsLabel.Text = "Simultaneously open multiple accounts";
            //
            // addAccountsCloseBtn
            //
            this.addAccountsCloseBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.addAccountsCloseBtn.BackColor = Color.Transparent;
            this.addAccountsCloseBtn.font = null;
            this.addAccountsCloseBtn.Location = new Point(645, -5);
            this.addAccountsCloseBtn.Name = "addAccountsCloseBtn";
            this.addAccountsCloseBtn.normalImage = Resources.navi_close_normal;
            this.addAccountsCloseBtn.overImage = Resources.navi_close_enter;
            this.addAccountsCloseBtn.pressImage = Resources.navi_close_press;
            this.addAccountsCloseBtn.Size = new Size(35, 35);
            this.addAccountsCloseBtn.TabIndex = 1;
            this.addAccountsCloseBtn.title = null;
            this.addAccountsCloseBtn.titleColor = Color.Black;
            this.addAccountsCloseBtn.Load += new EventHandler(this.addAccountsCloseBtn_Load);
            this.addAccountsCloseBtn.Click += new EventHandler(this.addAccountsCloseBtn_Click);
            //
            // AddAccountsForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(37, 37, 37);
            this.ClientSize = new Size(680, 450);
            this.Controls.Add(this.multiAccountsLabel);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.addAccountsCloseBtn);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "AddAccountsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Form1";
            this.Load += new EventHandler(this.AddAccountsForm_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// 通用信息显示，目前只显示消息，与游戏提示
    /// </summary>
    public class InfoForm : BaseDialogForm
    {
        private Label messageLabel;

        private GameButton confirmButton;

        private PictureBox warningPictureBox;

        private IContainer components = null;

        public InfoForm(String title, String message, Boolean warning = false, Action confirmAction = null)
        {
            InitializeComponent();

            Icon = GameResource.gameFormIcon();
            titleLabel.Text = title;
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            confirmButton.title = GameGlobal.localized("game_confirm");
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
                titlePictureBox.Size = new Size(12, 12);
                titlePictureBox.BackgroundImage = Resources.dialog_tips_navi_icon;
            }

            // The icon is centred vertically in the navigation panel; a 30 px panel and the 12 px
            // icon give a top of 9.
            int titleVertical = (navigationPanel.Height - titlePictureBox.Height) / 2;
            titlePictureBox.Location = new Point(titlePictureBox.Location.X, titleVertical);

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
            ((ISupportInitialize)(this.naviBckgroundPictureBox)).BeginInit();
            this.naviBckgroundPictureBox.SuspendLayout();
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
            ((ISupportInitialize)(this.naviBckgroundPictureBox)).EndInit();
            this.naviBckgroundPictureBox.ResumeLayout(false);
            this.naviBckgroundPictureBox.PerformLayout();
            ((ISupportInitialize)(this.warningPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }

}
