using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;
using GameBox.UI.Custom;
using GalnoTia.utlis.entities;

namespace GameBox.TabControl
{
    /// <summary>
    /// 一个标签：标题、登录用户和它的浏览器（新开的空标签没有浏览器）
    /// </summary>
    public class TabHeader : UserControl
    {
        public LoginUser loginUser;

        /// <summary>
        /// Null for a newly opened blank tab. BrowserTabHeader disposes it when the tab is removed.
        /// </summary>
        public ChromiumWebBrowser browser;

        /** 关闭按钮，由游戏窗口处理 */
        public GameButton closeButton;

        private Label titleLabel;

        public TabHeader(string title, LoginUser loginUser, ChromiumWebBrowser browser)
        {
            InitializeComponent();
            this.title = title;
            this.loginUser = loginUser;
            this.browser = browser;
            // 点标题等于点标签
            titleLabel.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                OnMouseClick(e);
            };
        }

        /// <summary>
        /// The label is 116 px wide with AutoEllipsis, so long titles are cut short.
        /// </summary>
        public string title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }

        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.closeButton = new GameButton();
            this.SuspendLayout();
            //
            // titleLabel
            //
            this.titleLabel.AutoEllipsis = true;
            this.titleLabel.Font = new Font("Microsoft YaHei UI", 9F);
            this.titleLabel.ForeColor = Color.White;
            this.titleLabel.Location = new Point(8, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(116, 35);
            this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // closeButton
            //
            this.closeButton.BackColor = Color.Transparent;
            this.closeButton.font = null;
            this.closeButton.Location = new Point(126, 9);
            this.closeButton.Name = "closeButton";
            this.closeButton.normalImage = Properties.Resources.tab_close_normal;
            this.closeButton.overImage = Properties.Resources.tab_close_enter;
            this.closeButton.pressImage = Properties.Resources.tab_close_press;
            this.closeButton.Size = new Size(16, 16);
            this.closeButton.title = null;
            this.closeButton.titleColor = Color.White;
            //
            // TabHeader
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(37, 37, 37);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.closeButton);
            this.Margin = new Padding(0, 0, 1, 0);
            this.Name = "TabHeader";
            this.Size = new Size(150, 35);
            this.ResumeLayout(false);
        }
    }
}
