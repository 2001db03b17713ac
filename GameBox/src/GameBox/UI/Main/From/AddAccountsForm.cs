using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GameBox.Handler;
using GameBox.Properties;
using GameBox.TabControl;
using GameBox.UI.Custom;
using GameBox.Utils;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 多账户
    /// </summary>
    public class AddAccountsForm : Form
    {
        /// <summary>
        /// Replaced on every showAccountForm call. Only the latest browser is on the form.
        /// </summary>
        public ChromiumWebBrowser browser;

        public TabHeader tabHeader;

        /// <summary>
        /// Taken from GameGlobal at construction. The close button removes tabs through this form.
        /// </summary>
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
                    browserTabHeader.removeTabItem(browserTabHeader.selectedTabItem());
                    Close();
                    // Close alone does not dispose a form shown modally, so the form is disposed
                    // explicitly afterwards.
                    base.Dispose();
                }
            };
        }

        /// <summary>
        /// The colour is packed as 0xAARRGGBB. For example, A=255, R=G=B=50 gives 0xFF323232.
        /// </summary>
        public static uint ColorToUInt(Color color)
        {
            // Each channel is one byte, so the shifts never overlap. The cast to uint keeps an
            // alpha of 128 or more from reading as a negative int.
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
            browser.LifeSpanHandler = new FormBrowserLifeSpanHandler(this, true);
            var ops = BindingOptions.DefaultBinder;
            // With camel-casing off, the page calls the bridge's members by their C# names exactly
            // as written.
            ops.CamelCaseJavascriptNames = false;
            browser.JavascriptObjectRepository.Register("external", new AddAccountsBridge(this, browser, tabHeader), false, ops);
            // With no left anchor, the browser moves with the right edge and stretches only
            // vertically.
            browser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            // The browser sits below the 30 px title strip; 680×420 fills the rest of the 680×450
            // client area.
            browser.Location = new Point(0, 30);
            browser.Size = new Size(680, 420);
            Thread.Sleep(500);
            this.Controls.Add(browser);
        }
        /// <summary>
        /// Runs after Load, so this second call replaces the browser built in Load.
        /// </summary>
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
}
