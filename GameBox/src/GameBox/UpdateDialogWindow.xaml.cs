/*
 * Offers a client update, downloads the installer and then runs it. The first button click starts
 * the download step: the response is opened on the UI thread, and a pool thread copies it to a
 * setup file in the Templates folder while posting byte counts to SetProgressBar. When the count
 * reaches the expected size, the button becomes an install button that starts the file. Closing
 * the window sets windowClosed, which stops the copy loop. Any failure closes the window and
 * reports it through ClientUpdate.updateFailed.
 */
using GameBox.Utils;
using GalnoTia.Utils;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace GameBox
{
    public partial class UpdateDialogWindow : Window
    {
        public delegate void ProgressBarSetter(double value);

        /// <summary>
        /// Tracks the current stage; install checks it to decide whether a failed start is reported
        /// as an error.
        /// </summary>
        private UpdateStep updateStep = UpdateStep.Default;

        private string downloadUrl;

        private Window parentWindow;

        private string message;

        /// <summary>
        /// The expected download size in bytes. It is -1 when the response gives no length, until
        /// the copy finishes.
        /// </summary>
        private double maxProgressValue = 0;

        private string path;

        /// <summary>
        /// Written on the UI thread by the Closed handler and read by the download loop so that it
        /// can stop early.
        /// </summary>
        private bool windowClosed = false;

        private enum UpdateStep
        {
            Default,
            Download,
            Install
        }

        public UpdateDialogWindow( string message,string downloadUrl, Window parentWindow)
        {
            this.InitializeComponent();
            GameResource.autoDirection(this);
            this.parentWindow = parentWindow;

            this.downloadUrl = downloadUrl;
            this.message = message;
            GameGlobal.share.addVisibleWindow(this);
            // A global reference lets other code find the open dialog; closeWindowSet clears it.
            GameGlobal.share.updateDialogWindow = this;
            // The installer is saved in the user's Templates folder as "<gameName> Setup.exe";
            // FileMode.Create later overwrites any earlier copy.
            path = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + @"\" + GameGlobal.share.gameConfig.gameName + " Setup.exe";
            string notice = Application.Current.FindResource("game_discover_new_version") as string;
            this.contentTextBlock.Text = notice + " " + message;

            this.progressBar.Visibility = Visibility.Collapsed;
            this.progressTextBlock.Visibility = Visibility.Collapsed;
            this.contentTextBlock.Margin = new Thickness(20, 60, 20, 0);

            string downloadCaption = Application.Current.FindResource("game_download_now") as string;
            this.downloadButton.Content = downloadCaption;
            this.downloadButton.Click += new RoutedEventHandler(download);
            this.Closed += new EventHandler(closeWindowSet);
        }

        private void download(object sender, RoutedEventArgs e)
        {
            this.updateStep = UpdateStep.Download;
            this.contentTextBlock.Text = message;
            this.progressBar.Visibility = Visibility.Visible;
            this.progressTextBlock.Visibility = Visibility.Visible;
            this.contentTextBlock.Margin = new Thickness(20, 60, 60, 0);
            string downloadCaption = Application.Current.FindResource("game_downloading") as string;
            this.downloadButton.Content = downloadCaption;
            this.downloadButton.IsEnabled = false;
            // Removing the download handler means later clicks reach only the install handler that
            // SetProgressBar adds.
            this.downloadButton.RemoveHandler(e.RoutedEvent, new RoutedEventHandler(download));
            try
            {
                WebRequest request = WebRequest.Create(downloadUrl);
                // GetResponse blocks the UI thread until the headers arrive; only the copying of
                // the body moves to the thread pool.
                WebResponse response = request.GetResponse();
                maxProgressValue = response.ContentLength;
                this.progressBar.Maximum = maxProgressValue;
                ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
                {
                    try
                    {
                        // The response and both streams are disposed when the copy ends or throws.
                        using (response)
                        using (Stream responseStream = response.GetResponseStream())
                        using (Stream outputStream = new FileStream(path, FileMode.Create))
                        {
                            byte[] buffer = new byte[1024];
                            long totalBytesRead = 0;
                            int bytesRead = responseStream.Read(buffer, 0, buffer.Length);


                            // Each chunk of up to 1 KB is written and the running total posted; a
                            // closed window ends the loop before the next write.
                            while (bytesRead > 0 && !windowClosed)
                            {
                                outputStream.Write(buffer, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                // BeginInvoke queues the update without waiting, so the UI thread
                                // does not slow the copy.
                                this.progressBar.Dispatcher.BeginInvoke(new ProgressBarSetter(SetProgressBar), totalBytesRead);

                                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                            }
                            responseStream.Close();
                            outputStream.Close();
                            if (maxProgressValue < 0 && !windowClosed)
                            {
                                // Without a content length the size is known only once the download ends;
                                // it is set behind the queued progress updates, so the install step opens once.
                                this.progressBar.Dispatcher.BeginInvoke(new Action(() => { maxProgressValue = totalBytesRead; this.progressBar.Maximum = maxProgressValue; SetProgressBar(totalBytesRead); }));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Errors on the pool thread are sent back to the UI thread, which closes
                        // the window and reports the failure.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            closeWindow(true);
                        }));
                    }
                }), null);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Download gamebox update exe failed:" + ex.Message);
                closeWindow(true);
            }
        }

        /// <summary>
        /// Shows progress as a percentage: a value of 512 out of 1024 formats 0.5 with P, giving
        /// 50.00 % in an English culture. When the value equals the expected size, the step becomes
        /// Install and the re-enabled button also gets the install handler.
        /// </summary>
        public void SetProgressBar(double value)
        {
            this.progressBar.Value = value;
            this.progressTextBlock.Text = maxProgressValue > 0 ? string.Format("{0:P}", value / maxProgressValue) : "";
            if (maxProgressValue == value)
            {
                this.Activate();
                this.updateStep = UpdateStep.Install;
                string buttonContent = Application.Current.FindResource("install_install_now") as string;
                this.downloadButton.Content = buttonContent;
                this.downloadButton.IsEnabled = true;
                this.downloadButton.Click += new RoutedEventHandler(install);
            }
        }

        private void install(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the downloaded setup file.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                // A failed start is reported as an error only in the Install step; in any other
                // step the window simply closes.
                if (this.updateStep == UpdateStep.Install)
                {
                    Console.WriteLine(ex.Message);
                    closeWindow(true);
                    return;
                }
            }
            closeWindow();
        }

        private void dialogButtonClick(object sender, RoutedEventArgs e)
        {
            closeWindow();
        }
        /// <summary>
        /// Drags the window while the left mouse button is held down.
        /// </summary>
        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// When err is true, ClientUpdate.updateFailed is called with the parent window passed to
        /// the constructor.
        /// </summary>
        public void closeWindow(bool err = false)
        {
            Close();
            if(err)
            {
                ClientUpdate.updateFailed(parentWindow);
            }            
        }

        /// <summary>
        /// Runs on Closed however the window is closed, which stops any download loop and clears
        /// the global dialog reference.
        /// </summary>
        private void closeWindowSet(object sender, EventArgs e)
        {
            this.windowClosed = true;
            GameGlobal.share.updateDialogWindow = null;
        }

    }
}
