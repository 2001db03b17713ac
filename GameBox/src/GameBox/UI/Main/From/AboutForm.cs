using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GameBox.Bridge;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 关于：显示关于页，external 为 AboutBridge
    /// </summary>
    public class AboutForm : BaseDialogForm
    {
        public AboutForm()
        {
            InitializeComponent();
            Icon = GameResource.gameFormIcon();
            titleLabel.Text = GameGlobal.localized("game_about");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            ChromiumWebBrowser browser = new ChromiumWebBrowser(GameGlobal.share.gameConfig.aboutUrl());
            // 0xFF323232 is opaque (50, 50, 50), the same as the form's BackColor.
            browser.BrowserSettings.BackgroundColor = 0xFF323232u;
            var ops = BindingOptions.DefaultBinder;
            // The page calls the bridge's members by their C# names exactly as written.
            ops.CamelCaseJavascriptNames = false;
            browser.JavascriptObjectRepository.Register("external", new AboutBridge(browser), false, ops);
            // The page fills the 500×330 area below the 30 px title bar of the 500×360 client
            // area.
            browser.Location = new Point(0, 30);
            browser.Size = new Size(500, 330);
            Controls.Add(browser);

            ScreenUtils.autoDirection(new List<Control> { naviCloseButton, titleLabel, titlePictureBox });
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // AboutForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(50, 50, 50);
            this.ClientSize = new Size(500, 360);
            this.Name = "AboutForm";
            this.ResumeLayout(false);
        }
    }
}
