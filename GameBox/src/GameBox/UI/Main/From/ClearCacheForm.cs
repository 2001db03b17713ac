/*
 * Offers the repair action. The constructor localizes the texts, fits the repair button to its
 * title, and wires that button to repairFinish. repairFinish closes this dialog. From a worker
 * task, after a short pause, it marshals onto the main game form's thread to open
 * ClearCacheFinishForm modally under the same owner. GameGlobal.share.gamePlayForm must exist and
 * have a window handle when the button is pressed, because Invoke runs through it.
 */
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GameBox.UI.Main.From
{
    public class ClearCacheForm : BaseDialogForm
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Anchored Top|Right in the designer; when it widens, its Location moves left so the right
        /// edge stays where the layout put it.
        /// </summary>
        private GameBox.UI.Custom.GameButton repairButton;
        private System.Windows.Forms.Label msgTitleLabel;
        private System.Windows.Forms.Label msgDetailLabel;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClearCacheForm()
        {
            // Must run before the text and layout code below, which uses the controls it creates.
            InitializeComponent();
            this.Icon = GameResource.gameFormIcon();

            this.titleLabel.Text = GameGlobal.localized("game_clear_cache");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            msgTitleLabel.Text = GameGlobal.localized("game_try_repair_tips");
            msgDetailLabel.Text = GameGlobal.localized("game_clear_cache_cookie");
            repairButton.title = GameGlobal.localized("game_repair");
            // Same fit rule as the finish dialog: an 86 px button at X 290 ends at 376; a title
            // measuring 90 px makes it 100 px wide and moves it to 276.
            int targetWidth =  GameBox.Utils.FontUtils.GetStringLength(repairButton.font, repairButton.title, 0) + 10;
            // Stays 0 when the title already fits, so the button keeps its designer size and
            // position.
            int distance = 0;
            if (targetWidth > repairButton.Width)
            {
                distance = (targetWidth - repairButton.Width);
                //右边界不动,要对坐标进行左移
                repairButton.Location = new Point(repairButton.Location.X - distance, 
                    repairButton.Location.Y);
                //宽度增加
                repairButton.Width = targetWidth;
            }
            // Only the repair button gets a handler here; this form adds none to naviCloseButton,
            // so closing from the title bar opens no finish dialog.
            repairButton.MouseClick += repairFinish;
            // The direction passes run after sizing, so they work on the final widths and
            // positions.
            ScreenUtils.autoDirection(Controls);
            ScreenUtils.autoDirection(new List<Control>() { naviCloseButton, titleLabel, titlePictureBox });

        }
        /// <summary>
        /// Closes this dialog, then opens the finish dialog modally with the same owner, so that
        /// dialog's reload can reach the GamePlayForm.
        /// </summary>
        public void repairFinish(object sender, MouseEventArgs e) {
            // A disabled button raises no further MouseClick while the form closes.
            repairButton.Enabled = false;
            // The lambda below still reads this.Icon and this.Owner after Close, and the Owner
            // value is what carries over to the finish dialog.
            this.Close();
            // The 180 ms wait runs on a worker thread, leaving the UI thread free to finish
            // closing this dialog first.
            Task.Factory.StartNew(() => {
                Thread.Sleep(180);
                // Invoke creates and shows the new form on gamePlayForm's UI thread; the worker
                // stays blocked until ShowDialog returns.
                GameGlobal.share.gamePlayForm.Invoke(new Action(() => {
                    ClearCacheFinishForm form = new ClearCacheFinishForm();
                    form.Icon = this.Icon;
                    // With the owner copied, the finish dialog's GamePlayForm check sees the same
                    // window that owned this dialog.
                    form.Owner = this.Owner;
                    form.ShowDialog();
                }));
            });
        }
        #region 代码生成  
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose and only if one exists,
            // then defers to the base form.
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
            this.repairButton = new GameBox.UI.Custom.GameButton();
            this.msgTitleLabel = new System.Windows.Forms.Label();
            this.msgDetailLabel = new System.Windows.Forms.Label();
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
            this.pictureBox1.BackgroundImage = global::GameBox.Properties.Resources.dialiog_doctor;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox1.Location = new System.Drawing.Point(19, 101);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(38, 40);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // repairButton
            // 
            this.repairButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.repairButton.BackColor = System.Drawing.Color.Transparent;
            this.repairButton.font = null;
            this.repairButton.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.repairButton.Location = new System.Drawing.Point(290, 181);
            this.repairButton.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.repairButton.Name = "repairButton";
            this.repairButton.normalImage = global::GameBox.Properties.Resources.dialog_button_normal;
            this.repairButton.overImage = global::GameBox.Properties.Resources.dialog_button_enter;
            this.repairButton.pressImage = global::GameBox.Properties.Resources.dialog_button_press;
            this.repairButton.Size = new System.Drawing.Size(86, 30);
            this.repairButton.TabIndex = 5;
            this.repairButton.title = "修复";
            this.repairButton.titleColor = System.Drawing.Color.White;
            // 
            // msgTitleLabel
            // 
            this.msgTitleLabel.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.msgTitleLabel.ForeColor = System.Drawing.Color.FromArgb(133, 198, 45);
            this.msgTitleLabel.Location = new System.Drawing.Point(19, 52);
            this.msgTitleLabel.Name = "msgTitleLabel";
            this.msgTitleLabel.Size = new System.Drawing.Size(357, 37);
            this.msgTitleLabel.TabIndex = 6;
            this.msgTitleLabel.Text = "当您无法进入游戏时可尝试修复。";
            this.msgTitleLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // msgDetailLabel
            // 
            this.msgDetailLabel.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.msgDetailLabel.ForeColor = System.Drawing.Color.White;
            this.msgDetailLabel.Location = new System.Drawing.Point(67, 105);
            this.msgDetailLabel.Name = "msgDetailLabel";
            this.msgDetailLabel.Size = new System.Drawing.Size(309, 55);
            this.msgDetailLabel.TabIndex = 7;
            this.msgDetailLabel.Text = "清除緩存和cookies";
            // 
            // ClearCacheForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.ClientSize = new System.Drawing.Size(398, 228);
            this.Controls.Add(this.msgDetailLabel);
            this.Controls.Add(this.msgTitleLabel);
            this.Controls.Add(this.repairButton);
            this.Controls.Add(this.pictureBox1);
            this.Name = "ClearCacheForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.repairButton, 0);
            this.Controls.SetChildIndex(this.msgTitleLabel, 0);
            this.Controls.SetChildIndex(this.msgDetailLabel, 0);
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
