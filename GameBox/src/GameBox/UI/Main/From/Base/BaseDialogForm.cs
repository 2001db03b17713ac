using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GameBox.UI.Custom;

namespace GameBox.UI.Main.From.Base
{
    /// <summary>
    /// 对话框外框：30 px 标题栏（图标、标题、关闭按钮），拖动标题栏移动对话框
    /// </summary>
    public class BaseDialogForm : BaseForm
    {
        protected Panel navigationPanel;
        protected PictureBox naviBackgroundPictureBox;
        protected PictureBox titlePictureBox;
        protected Label titleLabel;
        protected GameButton naviCloseButton;

        public BaseDialogForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any mouse button closes the dialog. Derived forms add their own MouseClick handlers to
        /// this same button.
        /// </summary>
        private void naviCloseButton_MouseClick(object sender, MouseEventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.navigationPanel = new Panel();
            this.naviBackgroundPictureBox = new PictureBox();
            this.titlePictureBox = new PictureBox();
            this.titleLabel = new Label();
            this.naviCloseButton = new GameButton();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            ((ISupportInitialize)(this.titlePictureBox)).BeginInit();
            this.SuspendLayout();
            //
            // navigationPanel
            //
            this.navigationPanel.Controls.Add(this.naviBackgroundPictureBox);
            this.navigationPanel.Dock = DockStyle.Top;
            this.navigationPanel.Location = new Point(0, 0);
            this.navigationPanel.Name = "navigationPanel";
            this.navigationPanel.Size = new Size(398, 30);
            //
            // naviBackgroundPictureBox
            //
            this.naviBackgroundPictureBox.BackgroundImage = Properties.Resources.dialog_navi_background;
            this.naviBackgroundPictureBox.BackgroundImageLayout = ImageLayout.Stretch;
            this.naviBackgroundPictureBox.Controls.Add(this.titlePictureBox);
            this.naviBackgroundPictureBox.Controls.Add(this.titleLabel);
            this.naviBackgroundPictureBox.Controls.Add(this.naviCloseButton);
            this.naviBackgroundPictureBox.Dock = DockStyle.Fill;
            this.naviBackgroundPictureBox.Location = new Point(0, 0);
            this.naviBackgroundPictureBox.Name = "naviBackgroundPictureBox";
            this.naviBackgroundPictureBox.Size = new Size(398, 30);
            this.naviBackgroundPictureBox.MouseDown += new MouseEventHandler(this.navigation_MouseDown);
            //
            // titlePictureBox
            //
            this.titlePictureBox.BackColor = Color.Transparent;
            this.titlePictureBox.BackgroundImageLayout = ImageLayout.Stretch;
            this.titlePictureBox.Location = new Point(10, 7);
            this.titlePictureBox.Name = "titlePictureBox";
            this.titlePictureBox.Size = new Size(16, 16);
            //
            // titleLabel
            //
            this.titleLabel.AutoSize = true;
            this.titleLabel.BackColor = Color.Transparent;
            this.titleLabel.Font = new Font("Microsoft YaHei UI", 10F);
            this.titleLabel.ForeColor = Color.White;
            this.titleLabel.Location = new Point(32, 5);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(36, 20);
            this.titleLabel.MouseDown += new MouseEventHandler(this.navigation_MouseDown);
            //
            // naviCloseButton
            //
            this.naviCloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.naviCloseButton.BackColor = Color.Transparent;
            this.naviCloseButton.font = null;
            this.naviCloseButton.Location = new Point(368, 0);
            this.naviCloseButton.Name = "naviCloseButton";
            this.naviCloseButton.normalImage = Properties.Resources.navi_close_normal;
            this.naviCloseButton.overImage = Properties.Resources.navi_close_enter;
            this.naviCloseButton.pressImage = Properties.Resources.navi_close_press;
            this.naviCloseButton.Size = new Size(30, 30);
            this.naviCloseButton.title = null;
            this.naviCloseButton.titleColor = Color.White;
            this.naviCloseButton.MouseClick += new MouseEventHandler(this.naviCloseButton_MouseClick);
            //
            // BaseDialogForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(398, 228);
            this.Controls.Add(this.navigationPanel);
            this.Name = "BaseDialogForm";
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            ((ISupportInitialize)(this.titlePictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
