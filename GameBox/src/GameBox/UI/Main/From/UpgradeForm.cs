using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using GameBox.UI.Custom;
using GameBox.UI.Main.From.Base;
using GameBox.Utils;
using GalnoTia.Utils;

namespace GameBox.UI.Main.From
{
    /// <summary>
    /// 客户端更新（UpdateDialogWindow 的 WinForms 版）：提示新版本，下载安装包并显示进度，再安装
    /// </summary>
    public class UpgradeForm : BaseDialogForm
    {
        /// <summary>
        /// Installer URL, passed in by the caller; the request for it is made only when the
        /// download button is pressed.
        /// </summary>
        private string downloadUrl;

        private Form parentForm;

        private string message;

        /// <summary>
        /// Holds ContentLength, which is -1 when the server sends no length. The completion block
        /// near the end of the download then sets it to the byte count.
        /// </summary>
        private long maxProgressValue = 0;

        private string path;

        private bool windowClosed = false;

        private Label contentLabel;
        private Label progressLabel;
        private ProgressBar progressBar;
        private GameButton downloadButton;

        public UpgradeForm(string message, string downloadUrl, Form parentForm)
        {
            InitializeComponent();
            Icon = GameResource.gameFormIcon();
            titleLabel.Text = GameGlobal.localized("game_update");
            this.Text = titleLabel.Text;
            this.Name = this.Text;

            this.parentForm = parentForm;
            this.downloadUrl = downloadUrl;
            this.message = message;
            GameGlobal.share.addVisibleWindow(this);
            GameGlobal.share.upgradeForm = this;
            // The installer is saved as "<gameName> Setup.exe" in the Templates special folder.
            // install() starts this same path, so both must use it.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + @"\" + GameGlobal.share.gameConfig.gameName + " Setup.exe";
            contentLabel.Text = GameGlobal.localized("game_discover_new_version") + " " + message;

            downloadButton.title = GameGlobal.localized("game_download_now");
            downloadButton.MouseClick += download;
            FormClosed += closeWindowSet;

            ScreenUtils.autoDirection(Controls);
            ScreenUtils.autoDirection(new List<Control> { naviCloseButton, titleLabel, titlePictureBox });
        }

        private void download(object sender, MouseEventArgs e)
        {
            contentLabel.Text = message;
            progressBar.Visible = true;
            progressLabel.Visible = true;
            downloadButton.title = GameGlobal.localized("game_downloading");
            downloadButton.Enabled = false;
            // Removing the handler stops a second click from starting another download. The button
            // is enabled again only when setProgress sees the full size, and it is then wired to
            // install instead.
            downloadButton.MouseClick -= download;
            try
            {
                WebResponse response = WebRequest.Create(downloadUrl).GetResponse();
                maxProgressValue = response.ContentLength;
                ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
                {
                    try
                    {
                        using (response)
                        using (Stream responseStream = response.GetResponseStream())
                        using (Stream outputStream = new FileStream(path, FileMode.Create))
                        {
                            byte[] buffer = new byte[1024];
                            long totalBytesRead = 0;
                            int bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                            // Stops writing as soon as the form closes, because closeWindowSet
                            // sets windowClosed on FormClosed.
                            while (bytesRead > 0 && !windowClosed)
                            {
                                outputStream.Write(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                // 经由父窗口回到界面线程：本窗口关闭后也不会出错
                                parentForm.BeginInvoke(new Action<long>(setProgress), totalBytesRead);
                                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                            }
                            if (maxProgressValue < 0 && !windowClosed)
                            {
                                // 没有 Content-Length 时下载完才知道大小；排在进度更新之后，安装按钮只开一次
                                parentForm.BeginInvoke(new Action(() => { maxProgressValue = totalBytesRead; setProgress(totalBytesRead); }));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // This also goes through the parent form, because this form may already be
                        // closed when the error happens. closeWindow(true) reports the failure.
                        parentForm.Invoke(new Action(() => closeWindow(true)));
                    }
                }), null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Download gamebox update exe failed:" + ex.Message);
                closeWindow(true);
            }
        }

        private void setProgress(long value)
        {
            if (windowClosed) return;
            if (maxProgressValue > 0)
            {
                // The multiply is done in long before the cast, so large files do not overflow.
                // Example: 512 of 2048 bytes gives 25 on a bar whose Maximum is 100.
                progressBar.Value = (int)(value * 100 / maxProgressValue);
                progressLabel.Text = string.Format("{0:P}", (double)value / maxProgressValue);
            }
            // With a known length this is true only when the byte count reaches ContentLength
            // exactly. With an unknown length it is true only after the completion block has set
            // maxProgressValue to the total.
            if (maxProgressValue == value)
            {
                Activate();
                downloadButton.title = GameGlobal.localized("install_install_now");
                downloadButton.Enabled = true;
                downloadButton.MouseClick += install;
            }
        }

        private void install(object sender, MouseEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                closeWindow(true);
                return;
            }
            closeWindow();
        }

        /// <summary>
        /// Closes first. With err the failure is then handed to ClientUpdate along with the parent
        /// form.
        /// </summary>
        public void closeWindow(bool err = false)
        {
            Close();
            if (err)
            {
                ClientUpdate.updateFailed(parentForm);
            }
        }

        private void closeWindowSet(object sender, FormClosedEventArgs e)
        {
            // Progress calls already queued and the download loop both check this flag, so they
            // stop touching the closed form.
            windowClosed = true;
            GameGlobal.share.upgradeForm = null;
        }

        private void InitializeComponent()
        {
            this.contentLabel = new Label();
            this.progressLabel = new Label();
            this.progressBar = new ProgressBar();
            this.downloadButton = new GameButton();
            this.navigationPanel.SuspendLayout();
            ((ISupportInitialize)(this.titlePictureBox)).BeginInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).BeginInit();
            this.naviBackgroundPictureBox.SuspendLayout();
            this.SuspendLayout();
            //
            // contentLabel
            //
            this.contentLabel.Font = new Font("Microsoft YaHei UI", 10F);
            this.contentLabel.ForeColor = Color.White;
            this.contentLabel.Location = new Point(20, 50);
            this.contentLabel.Name = "contentLabel";
            this.contentLabel.Size = new Size(380, 90);
            //
            // progressLabel
            //
            this.progressLabel.Font = new Font("Microsoft YaHei UI", 9F);
            this.progressLabel.ForeColor = Color.White;
            this.progressLabel.Location = new Point(300, 150);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new Size(100, 20);
            this.progressLabel.TextAlign = ContentAlignment.MiddleRight;
            this.progressLabel.Visible = false;
            //
            // progressBar
            //
            this.progressBar.Location = new Point(20, 175);
            this.progressBar.Maximum = 100;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(380, 12);
            this.progressBar.Visible = false;
            //
            // downloadButton
            //
            this.downloadButton.BackColor = Color.Transparent;
            this.downloadButton.font = null;
            this.downloadButton.Font = new Font("Microsoft YaHei UI", 10F);
            this.downloadButton.Location = new Point(140, 200);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.normalImage = Properties.Resources.dialog_button_normal;
            this.downloadButton.overImage = Properties.Resources.dialog_button_enter;
            this.downloadButton.pressImage = Properties.Resources.dialog_button_press;
            this.downloadButton.Size = new Size(140, 30);
            this.downloadButton.title = "立即下载";
            this.downloadButton.titleColor = Color.White;
            //
            // UpgradeForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(50, 50, 50);
            this.ClientSize = new Size(420, 240);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.contentLabel);
            this.Name = "UpgradeForm";
            this.Controls.SetChildIndex(this.navigationPanel, 0);
            this.Controls.SetChildIndex(this.contentLabel, 0);
            this.Controls.SetChildIndex(this.progressLabel, 0);
            this.Controls.SetChildIndex(this.progressBar, 0);
            this.Controls.SetChildIndex(this.downloadButton, 0);
            this.navigationPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.titlePictureBox)).EndInit();
            ((ISupportInitialize)(this.naviBackgroundPictureBox)).EndInit();
            this.naviBackgroundPictureBox.ResumeLayout(false);
            this.naviBackgroundPictureBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
