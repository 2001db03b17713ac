using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GameBox.Properties;
using GameBox.TabControl;
using GameBox.UI.Custom;
using GameBox.UI.Main.From;
using GameBox.Utils;
using GalnoTia.Utils;
using GalnoTia.utlis.entities;

namespace GameBox.From
{
    /// <summary>
    /// 游戏窗口：每个账户一个标签
    /// </summary>
    public class GamePlayForm : BaseForm
    {
        public BrowserTabHeader browserTabHeader;
        private Panel navigationPanel;
        private PictureBox iconPictureBox;
        private FlowLayoutPanel tabFlowPanel;
        private GameButton addTabButton;
        private GameButton aboutButton;
        private GameButton repairButton;
        private GameButton updateButton;
        private GameButton soundButton;
        private GameButton minButton;
        private GameButton closeButton;
        private Panel browserPanel;

        /// <summary>
        /// Registers itself as the global game window, which the login bridges invoke on to open
        /// and close tabs.
        /// </summary>
        public GamePlayForm()
        {
            InitializeComponent();
            Icon = GameResource.gameFormIcon();
            Text = GameGlobal.share.gameConfig.gameName;
            GameGlobal.share.gamePlayForm = this;
            GameGlobal.share.addVisibleWindow(this);
        }

        /// <summary>
        /// 新开标签：浏览器在 requestContext 中打开 url，先放入 cookies；没有用户时是普通网页标签
        /// </summary>
        public void addNaviBarItem(string url, IRequestContext requestContext, List<Cookie> cookies, LoginUser loginUser)
        {
            // Cookies go into the request context before the browser is created, so the first page
            // request already carries them.
            if (cookies != null)
            {
                ICookieManager cookieManager = requestContext.GetCookieManager(null);
                foreach (Cookie cookie in cookies)
                {
                    cookieManager.SetCookie(url, cookie);
                }
            }
            ChromiumWebBrowser browser = new ChromiumWebBrowser(url, requestContext);
            var ops = BindingOptions.DefaultBinder;
            // Bridge method names reach the page unchanged, e.g. WINIE_LoginOK, not camel-cased.
            ops.CamelCaseJavascriptNames = false;
            browser.JavascriptObjectRepository.Register("external", new GameBridge(this, browser), false, ops);
            string title = loginUser != null ? loginUser.username : GameGlobal.share.gameConfig.gameName;
            browserTabHeader.addTabItem(newTabHeader(title, loginUser, browser));
        }

        public ChromiumWebBrowser currentBrowser()
        {
            return browserTabHeader.selectedTabItem().browser;
        }

        private TabHeader newTabHeader(string title, LoginUser loginUser, ChromiumWebBrowser browser)
        {
            TabHeader tabHeader = new TabHeader(title, loginUser, browser);
            tabHeader.closeButton.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                confirmClose(tabHeader);
            };
            return tabHeader;
        }

        /// <summary>
        /// 关闭标签（tabHeader 为 null 时关闭窗口）；选过“不再提示”就不再询问
        /// </summary>
        private void confirmClose(TabHeader tabHeader)
        {
            if (File.Exists(GameGlobal.share.gameConfig.closeGameCachePath()))
            {
                if (tabHeader == null)
                {
                    Close();
                    return;
                }
                // 与确认关闭一样，从登录列表中删除非主账户
                if (tabHeader.loginUser != null && AccountManage.getInstance().m_MainUser.username != tabHeader.loginUser.username)
                {
                    GameGlobal.share.loginAllUsers.Remove(tabHeader.loginUser);
                }
                browserTabHeader.removeTabItem(tabHeader);
                return;
            }
            ConfirmCloseForm form = new ConfirmCloseForm();
            if (tabHeader != null)
            {
                form.browserTabHeader = browserTabHeader;
                form.tabHeader = tabHeader;
            }
            form.Owner = this;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowDialog();
        }

        /// <summary>
        /// 新开一个空标签，在多账户窗口中为它登录
        /// </summary>
        private void addTabButton_MouseClick(object sender, MouseEventArgs e)
        {
            // The tab starts with no user and no browser. AddAccountsBridge removes it once a
            // login opens a real tab.
            TabHeader tabHeader = newTabHeader(GameGlobal.share.gameConfig.gameName, null, null);
            browserTabHeader.addTabItem(tabHeader);
            AddAccountsForm form = new AddAccountsForm(tabHeader);
            form.Owner = this;
            form.ShowDialog();
        }

        private void aboutButton_MouseClick(object sender, MouseEventArgs e)
        {
            AboutForm form = new AboutForm();
            form.Owner = this;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowDialog();
            form.Dispose();
        }

        private void repairButton_MouseClick(object sender, MouseEventArgs e)
        {
            ClearCacheForm form = new ClearCacheForm();
            form.Owner = this;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowDialog();
        }

        private void updateButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Prevents a second update request while one check is still running.
            if (GameGlobal.share.checkingClientUpdate) return;
            new ClientUpdate(this, false).sendUpdateRequest();
        }

        /// <summary>
        /// 静音键切换系统声音，按钮随之换图
        /// </summary>
        private void soundButton_MouseClick(object sender, MouseEventArgs e)
        {
            AutoSound.Mute();
            // The muted flag is flipped alongside AutoSound.Mute, and the button images follow the
            // flag.
            bool muted = GameGlobal.share.audioMuted = !GameGlobal.share.audioMuted;
            soundButton.normalImage = muted ? Resources.navi_sound_off_normal : Resources.navi_sound_on_normal;
            soundButton.overImage = muted ? Resources.navi_sound_off_enter : Resources.navi_sound_on_enter;
            soundButton.pressImage = muted ? Resources.navi_sound_off_press : Resources.navi_sound_on_press;
        }

        private void minButton_MouseClick(object sender, MouseEventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void closeButton_MouseClick(object sender, MouseEventArgs e)
        {
            confirmClose(null);
        }

        /// <summary>
        /// 关闭游戏窗口即退出程序
        /// </summary>
        private void gamePlayForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
            Cef.Shutdown();
        }

        /// <summary>
        /// Buttons are right-anchored and 35 px apart: 1068, 1103, ..., 1243. The last one ends at
        /// 1243 + 35 = 1278, the panel's width.
        /// </summary>
        private GameButton naviButton(string name, int x, Image normal, Image over, Image press, MouseEventHandler click)
        {
            GameButton button = new GameButton();
            button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button.BackColor = Color.Transparent;
            button.font = null;
            button.Location = new Point(x, 0);
            button.Name = name;
            button.normalImage = normal;
            button.overImage = over;
            button.pressImage = press;
            button.Size = new Size(35, 35);
            button.title = null;
            button.MouseClick += click;
            navigationPanel.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.navigationPanel = new Panel();
            this.iconPictureBox = new PictureBox();
            this.tabFlowPanel = new FlowLayoutPanel();
            this.browserTabHeader = new BrowserTabHeader();
            this.addTabButton = new GameButton();
            this.browserPanel = new Panel();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.tabFlowPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // navigationPanel
            //
            this.navigationPanel.BackColor = Color.FromArgb(37, 37, 37);
            this.navigationPanel.Controls.Add(this.iconPictureBox);
            this.navigationPanel.Controls.Add(this.tabFlowPanel);
            this.navigationPanel.Dock = DockStyle.Top;
            this.navigationPanel.Location = new Point(0, 0);
            this.navigationPanel.Name = "navigationPanel";
            this.navigationPanel.Size = new Size(1278, 35);
            this.navigationPanel.MouseDown += new MouseEventHandler(this.navigation_MouseDown);
            this.aboutButton = naviButton("aboutButton", 1068, Resources.navi_about_normal, Resources.navi_about_enter, Resources.navi_about_press, this.aboutButton_MouseClick);
            this.repairButton = naviButton("repairButton", 1103, Resources.navi_repair_normal, Resources.navi_repair_enter, Resources.navi_repair_press, this.repairButton_MouseClick);
            this.updateButton = naviButton("updateButton", 1138, Resources.navi_update_normal, Resources.navi_update_enter, Resources.navi_update_press, this.updateButton_MouseClick);
            this.soundButton = naviButton("soundButton", 1173, Resources.navi_sound_on_normal, Resources.navi_sound_on_enter, Resources.navi_sound_on_press, this.soundButton_MouseClick);
            this.minButton = naviButton("minButton", 1208, Resources.navi_min_normal, Resources.navi_min_enter, Resources.navi_min_press, this.minButton_MouseClick);
            this.closeButton = naviButton("closeButton", 1243, Resources.navi_close_normal, Resources.navi_close_enter, Resources.navi_close_press, this.closeButton_MouseClick);
            //
            // iconPictureBox
            //
            this.iconPictureBox.Image = Resources.navi_company_icon;
            this.iconPictureBox.Location = new Point(8, 4);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new Size(27, 27);
            this.iconPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.iconPictureBox.MouseDown += new MouseEventHandler(this.navigation_MouseDown);
            //
            // tabFlowPanel: 标签栏后跟“+”
            //
            this.tabFlowPanel.Controls.Add(this.browserTabHeader);
            this.tabFlowPanel.Controls.Add(this.addTabButton);
            this.tabFlowPanel.Location = new Point(43, 0);
            this.tabFlowPanel.Name = "tabFlowPanel";
            this.tabFlowPanel.Size = new Size(1020, 35);
            this.tabFlowPanel.WrapContents = false;
            this.tabFlowPanel.MouseDown += new MouseEventHandler(this.navigation_MouseDown);
            //
            // browserTabHeader
            //
            this.browserTabHeader.browserPanel = this.browserPanel;
            this.browserTabHeader.Name = "browserTabHeader";
            //
            // addTabButton
            //
            this.addTabButton.BackColor = Color.Transparent;
            this.addTabButton.font = null;
            this.addTabButton.Margin = new Padding(0);
            this.addTabButton.Name = "addTabButton";
            this.addTabButton.normalImage = Resources.navi_add_normal;
            this.addTabButton.overImage = Resources.navi_add_enter;
            this.addTabButton.pressImage = Resources.navi_add_press;
            this.addTabButton.Size = new Size(35, 35);
            this.addTabButton.title = null;
            this.addTabButton.MouseClick += new MouseEventHandler(this.addTabButton_MouseClick);
            //
            // browserPanel
            //
            this.browserPanel.BackColor = Color.FromArgb(50, 50, 50);
            this.browserPanel.Dock = DockStyle.Fill;
            this.browserPanel.Location = new Point(0, 35);
            this.browserPanel.Name = "browserPanel";
            this.browserPanel.Size = new Size(1278, 683);
            //
            // GamePlayForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1278, 718);
            this.Controls.Add(this.browserPanel);
            this.Controls.Add(this.navigationPanel);
            this.Name = "GamePlayForm";
            this.FormClosed += new FormClosedEventHandler(this.gamePlayForm_FormClosed);
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.tabFlowPanel.ResumeLayout(false);
            this.tabFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
