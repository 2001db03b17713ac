/*
 * Asks a configured endpoint whether a newer client exists and reports the answer in the window
 * that started the check, which may be a WPF Window or a Windows Forms Form. sendUpdateRequest
 * starts an asynchronous GET. Complete reads the body on the callback thread and hands it to
 * receiveUpdateInfo on the window's UI thread, which offers an update when status is "0". With
 * autoCheck set, the no-update and network-error notices are skipped.
 * GameGlobal.share.checkingClientUpdate stays true while a request is pending.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using GameBox.UI.Main.From;
using Newtonsoft.Json.Linq;
using GalnoTia.Utils;
using MessageBox = System.Windows.MessageBox;

namespace GameBox.Utils
{
    class ClientUpdate
    {
        /// <summary>
        /// Typed as object so one class serves both UI frameworks; with any other type, every
        /// dialog step does nothing.
        /// </summary>
        public object currentWindow;
        public bool autoCheck = false;

        public ClientUpdate(object currentWindow, bool autoCheck)
        {
            this.currentWindow = currentWindow;
            this.autoCheck = autoCheck;
        }

        /// <summary>
        /// Expects status plus message.version and message.download_url; the dialog text is the
        /// game name, a space and the version. Must run on the UI thread because it creates
        /// windows.
        /// </summary>
        public void receiveUpdateInfo(string str)
        {
            JObject jobj = JObject.Parse(str);

            string status = (string)jobj["status"];
            if (status == "0")
            {
                JObject message = (JObject)jobj["message"];
                string version = (string)message["version"];
                string download_url = (string)message["download_url"];

                string upDialogMsg = GameGlobal.share.gameConfig.gameName + " " + version;
                showUpdateWindow(upDialogMsg, download_url);
            }
            else
            {
                if (!autoCheck)
                {
                    // The WPF path reads application resources and titles the dialog game_update,
                    // while the Form path uses GameGlobal.localized with game_tips.
                    if (currentWindow is Window)
                    {
                        Window window = currentWindow as Window;
                        string update = System.Windows.Application.Current.FindResource("game_update") as string;
                        string not_update_tip = System.Windows.Application.Current.FindResource("game_not_update_tips") as string;

                        GameInfoDialogWindow gWindow = new GameInfoDialogWindow(update, not_update_tip);
                        gWindow.Owner = window;
                        gWindow.Icon = window.Icon;
                        gWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        gWindow.ShowDialog();
                    }
                    else if (currentWindow is System.Windows.Forms.Form)
                    {
                        System.Windows.Forms.Form window = currentWindow as System.Windows.Forms.Form;
                        InfoForm infoForm = new InfoForm(GameGlobal.localized("game_tips"), GameGlobal.localized("game_not_update_tips"), true);
                        infoForm.Owner = window;
                        infoForm.Icon = window.Icon;
                        infoForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                        infoForm.ShowDialog();
                        infoForm.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Centers the dialog on its owner by hand. With Left 100, Width 800 and a 400-wide dialog,
        /// Left becomes 100 + 400 - 200 = 300, and Manual keeps that value. Show does not block.
        /// </summary>
        void showUpdateWindow(string dialogMessage, string download_url)
        {
            if (currentWindow is Window)
            {
                Window window = currentWindow as Window;
                UpdateDialogWindow updateDialogWindow = new UpdateDialogWindow(dialogMessage, download_url, window);
                updateDialogWindow.Icon = window.Icon;
                updateDialogWindow.Left = window.Left + window.Width / 2 - updateDialogWindow.Width / 2;
                updateDialogWindow.Top = window.Top + window.Height / 2 - updateDialogWindow.Height / 2;
                updateDialogWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                updateDialogWindow.Show();
            }
            else if (currentWindow is System.Windows.Forms.Form)
            {
                System.Windows.Forms.Form window = currentWindow as System.Windows.Forms.Form;
                UpgradeForm update = new UpgradeForm(dialogMessage, download_url, window);
                update.Icon = window.Icon;
                update.Left = window.Left + window.Width / 2 - update.Width / 2;
                update.Top = window.Top + window.Height / 2 - update.Height / 2;
                update.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                update.Show();
            }
        }

        public void sendUpdateRequest()
        {
            try
            {
                // Cleared in Complete or in the catch below.
                GameGlobal.share.checkingClientUpdate = true;

                // This assignment is process-wide and applies to every later ServicePointManager
                // connection, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = WebRequest.Create(GalnoTia.Utils.GameGlobal.share.gameConfig.updateClientUrl()) as HttpWebRequest;
                request.Method = "GET";
                request.ContentType = "application/json";
                // Returns at once; Complete runs later on a thread-pool thread.
                request.BeginGetResponse(new AsyncCallback(Complete), request);
            }
            catch
            {
                // A failure to start the request clears the flag and, for a manual check, shows
                // the network error.
                GameGlobal.share.checkingClientUpdate = false;
                if (!autoCheck)
                {
                    updateFailed(currentWindow);
                }
            }

        }

        /// <summary>
        /// The flag is cleared first so that it drops even when reading fails; the response and
        /// reader are disposed before any UI work.
        /// </summary>
        public void Complete(IAsyncResult asyncResult)
        {
            GameGlobal.share.checkingClientUpdate = false;

            try
            {
                HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
                string json;
                using (HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse)
                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                {
                    json = stream.ReadToEnd();
                }

                // Invoke blocks this thread until receiveUpdateInfo finishes and rethrows its
                // exceptions, so malformed JSON also reaches the catch below.
                if (currentWindow is Window)
                {
                    Window window = currentWindow as Window;
                    window.Dispatcher.Invoke(new Action(() =>
                    {
                        receiveUpdateInfo(json);
                    }));
                }
                else if (currentWindow is System.Windows.Forms.Form)
                {
                    System.Windows.Forms.Form window = currentWindow as System.Windows.Forms.Form;
                    window.Invoke(new Action(() =>
                    {
                        receiveUpdateInfo(json);
                    }));
                }
            }
            catch
            {
                Console.WriteLine("Client update request failed.");
                if (!autoCheck)
                {
                    updateFailed(currentWindow);
                }
            }
        }

        /// <summary>
        /// Static and marshals itself, because it is called from the UI thread and from Complete's
        /// callback thread. ShowDialog blocks the caller until the notice is dismissed.
        /// </summary>
        public static void updateFailed(object currentWindow)
        {
            if (currentWindow is Window)
            {
                Window window = currentWindow as Window;
                window.Dispatcher.Invoke(new Action(() =>
                {
                    string messageStr = System.Windows.Application.Current.FindResource("game_network_err") as string;
                    GameTipsDialogWindow gTipWindow = new GameTipsDialogWindow(messageStr);
                    gTipWindow.Owner = window;
                    gTipWindow.Icon = window.Icon;
                    gTipWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    gTipWindow.ShowDialog();
                    gTipWindow.Activate();
                }));
            }
            else if (currentWindow is System.Windows.Forms.Form)
            {
                System.Windows.Forms.Form form = currentWindow as System.Windows.Forms.Form;
                form.Invoke(new Action(() =>
                {
                    InfoForm infoForm = new InfoForm(GameGlobal.localized("game_tips"), GameGlobal.localized("game_network_err"), false);
                    infoForm.Owner = form;
                    infoForm.Icon = form.Icon;
                    infoForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                    infoForm.ShowDialog();
                    infoForm.Activate();
                }));
            }
        }
    }
}
