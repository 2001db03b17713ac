using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GameBox.Handler;
using GameBox.TabControl;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 再登录一个账户：登录页的 external 为 AddAccountsBridge，登录后在为它新开的空标签 tabHeader 处打开该账户
    /// </summary>
    public class CommonLoginForm : BaseDialogForm
    {
        /// <summary>
        /// tabHeader is the blank tab opened for this login. The bridge receives it, and the close
        /// button removes it.
        /// </summary>
        public CommonLoginForm(TabHeader tabHeader)
        {
            InitializeComponent();
            Icon = GameResource.gameFormIcon();
            titleLabel.Text = GameGlobal.localized("game_multiple_accounts");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            ChromiumWebBrowser browser = new ChromiumWebBrowser(GameGlobal.share.gameConfig.loginUrl());
            // Opaque (50, 50, 50), the same as the form's BackColor.
            browser.BrowserSettings.BackgroundColor = 0xFF323232u;
            browser.LifeSpanHandler = new FormBrowserLifeSpanHandler(this, true);
            var ops = BindingOptions.DefaultBinder;
            ops.CamelCaseJavascriptNames = false;
            browser.JavascriptObjectRepository.Register("external", new AddAccountsBridge(this, browser, tabHeader), false, ops);
            // 登录页与登录窗口中的一样大，放在 30 px 标题栏下
            browser.Location = new Point(0, 30);
            browser.Size = new Size(609, 364);
            Controls.Add(browser);

            // 不登录就关闭时，同多账户窗口的关闭一样移除空标签
            naviCloseButton.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                GameGlobal.share.gamePlayForm.browserTabHeader.removeTabItem(tabHeader);
            };

            ScreenUtils.autoDirection(new List<Control> { naviCloseButton, titleLabel, titlePictureBox });
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // CommonLoginForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(50, 50, 50);
            this.ClientSize = new Size(609, 394);
            this.Name = "CommonLoginForm";
            this.ResumeLayout(false);
        }
    }
}
