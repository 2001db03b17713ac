/*
 * Builds a confirm dialog around a message supplied by the caller. The constructor localizes the
 * title and both button captions, fits the buttons and the form width to them, substitutes the
 * game name, and wires the buttons. Callers may set browser and callback any time before confirm
 * is clicked, because the handler reads them only then. Confirm either runs callback in the
 * browser's main frame with a JSON argument or just closes; cancel just closes. With showCancel
 * false, cancel is hidden and confirm takes its place.
 */
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// Close prompt; on confirm it can call a page function in the embedded browser.
    /// </summary>
    public class NewConfirmCloseForm : BaseDialogForm
    {
        /// <summary>
        /// Must be set whenever callback is non-empty; the confirm script runs in its main frame.
        /// </summary>
        public ChromiumWebBrowser browser;
        /// <summary>
        /// Name of a page function; left empty, confirm only closes.
        /// </summary>
        public string callback = "";

        /// <summary>
        /// Docked to the bottom and holding both buttons, so the buttons' Locations are relative to
        /// this panel, not the form.
        /// </summary>
        private System.Windows.Forms.Panel operationPanel;
        private GameBox.UI.Custom.GameButton confirmButton;
        private GameBox.UI.Custom.GameButton cancelButton;
        private System.Windows.Forms.Label msgDetailLabel;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewConfirmCloseForm(string msg, bool showCancel = true)
        {
            // Must run first; the code below reads and changes the controls and sizes it creates.
            InitializeComponent();
            this.Icon = GameResource.gameFormIcon();

            this.titleLabel.Text = GameGlobal.localized("game_tips");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            // Set before the placeholder pass below, which reads the text back from the label.
            this.msgDetailLabel.Text = msg;
            this.cancelButton.title = GameGlobal.localized("game_cancel");
            // Each button grows to fit its localized title plus 10 px with its right edge fixed.
            // Confirm shifts by cancel's growth even when its own title fits, plus its own growth,
            // so the two keep their gap, and the form widens by the sum: cancel needing 95 px gives
            // 20, confirm needing 85 px moves 30 left and the form grows 30.
            int width = FontUtils.GetStringLength(cancelButton.Font, cancelButton.title, 0) + 10;
            // Accumulates across both buttons and is later applied both to confirm's position and
            // to the form width.
            int distance = 0;
            if (width > cancelButton.Width)
            {
                distance = (width - cancelButton.Width);
                this.cancelButton.Location = new Point(cancelButton.Location.X - distance,
                    cancelButton.Location.Y);
                this.cancelButton.Width = width;
            }

            this.confirmButton.title = GameGlobal.localized("game_confirm");
            width = FontUtils.GetStringLength(confirmButton.Font, confirmButton.title, 0) + 10;
            if (width > confirmButton.Width)
            {
                distance += (width - confirmButton.Width);
                this.confirmButton.Width = width;
            }
            this.confirmButton.Location = new Point(confirmButton.Location.X - distance,
                confirmButton.Location.Y);
            // The bottom-docked panel widens with the form, and the Top|Right anchors then carry
            // both buttons right by the same amount.
            if(distance > 0) this.Width += distance;

            // msg may carry "$replace", filled here with the configured game name.
            this.msgDetailLabel.Text = this.msgDetailLabel.Text.Replace("$replace", GameGlobal.share.gameConfig.gameName);
            // Cancel closes without touching callback or browser.
            this.cancelButton.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                Close();
            };
            this.confirmButton.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                // An empty callback, the default, makes confirm behave like cancel.
                if (this.callback != "")
                {
                    // Rewrites the callback field into a call like name('{"data":"…"}'), where
                    // data is "true" passed through Base64Encode.
                    this.callback += "('{0}')";
                    // Example: callback "onClose" becomes onClose('{"data":"<encoded>"}'); the
                    // serialized object fills the {0} slot.
                    JObject backdata = new JObject();
                    backdata.Add("data", AccountManage.getInstance().Base64Encode("true"));
                    // callback must contain no braces of its own, because string.Format treats
                    // them as format items and throws on malformed ones.
                    this.callback = string.Format(this.callback, JsonConvert.SerializeObject(backdata));
                    // Runs without waiting for a result; the dialog closes right away.
                    this.browser.GetMainFrame().ExecuteJavaScriptAsync(this.callback);
                    this.Close();
                }
                else
                {
                    this.Close();
                }
            };
            
            // Three passes: the form's direct controls, then the buttons, which are children of
            // operationPanel rather than of the form, then the title-bar controls.
            ScreenUtils.autoDirection(Controls);
            ScreenUtils.autoDirection(operationPanel.Controls);
            ScreenUtils.autoDirection(new List<Control>() { naviCloseButton, titleLabel, titlePictureBox});

            // Done after the direction passes so confirm takes cancel's final, possibly mirrored,
            // position.
            if (!showCancel) {
                confirmButton.Location = cancelButton.Location;
                // Cancel is hidden, not removed, and keeps its click handler.
                cancelButton.Visible = false;
            }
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
            this.operationPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new GameBox.UI.Custom.GameButton();
            this.confirmButton = new GameBox.UI.Custom.GameButton();
            this.msgDetailLabel = new System.Windows.Forms.Label();
            this.navigationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            this.operationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // operationPanel
            // 
            this.operationPanel.BackColor = System.Drawing.Color.FromArgb(37, 37, 37);
            this.operationPanel.Controls.Add(this.cancelButton);
            this.operationPanel.Controls.Add(this.confirmButton);
            this.operationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.operationPanel.Location = new System.Drawing.Point(0, 138);
            this.operationPanel.Name = "operationPanel";
            this.operationPanel.Size = new System.Drawing.Size(398, 40);
            this.operationPanel.TabIndex = 4;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.font = null;
            this.cancelButton.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.cancelButton.Location = new System.Drawing.Point(314, 5);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.normalImage = global::GameBox.Properties.Resources.dialog_cancle_button_normal;
            this.cancelButton.overImage = global::GameBox.Properties.Resources.dialog_cancle_button_enter;
            this.cancelButton.pressImage = global::GameBox.Properties.Resources.dialog_cancle_button_press;
            this.cancelButton.Size = new System.Drawing.Size(75, 30);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.title = "取消";
            this.cancelButton.titleColor = System.Drawing.Color.White;
            // 
            // confirmButton
            // 
            this.confirmButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.confirmButton.BackColor = System.Drawing.Color.Transparent;
            this.confirmButton.font = null;
            this.confirmButton.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.confirmButton.Location = new System.Drawing.Point(234, 5);
            this.confirmButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.normalImage = global::GameBox.Properties.Resources.dialog_confirm_button_normal;
            this.confirmButton.overImage = global::GameBox.Properties.Resources.dialog_confirm_button_enter;
            this.confirmButton.pressImage = global::GameBox.Properties.Resources.dialog_confirm_button_press;
            this.confirmButton.Size = new System.Drawing.Size(75, 30);
            this.confirmButton.TabIndex = 1;
            this.confirmButton.title = "确认";
            this.confirmButton.titleColor = System.Drawing.Color.White;
            // 
            // msgDetailLabel
            // 
            this.msgDetailLabel.Font = new System.Drawing.Font("Microsoft YaHei UI", 10F);
            this.msgDetailLabel.ForeColor = System.Drawing.Color.White;
            this.msgDetailLabel.Location = new System.Drawing.Point(13, 49);
            this.msgDetailLabel.Name = "msgDetailLabel";
            this.msgDetailLabel.Size = new System.Drawing.Size(370, 73);
            this.msgDetailLabel.TabIndex = 9;
            this.msgDetailLabel.Text = "关闭后游戏即将结，是否确认关闭？";
            // 
            // NewConfirmCloseForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.ClientSize = new System.Drawing.Size(398, 178);
            this.Controls.Add(this.msgDetailLabel);
            this.Controls.Add(this.operationPanel);
            this.Name = "NewConfirmCloseForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.operationPanel, 0);
            this.Controls.SetChildIndex(this.msgDetailLabel, 0);
            this.navigationPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            this.operationPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
