using System;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;

namespace GameBox.Handler
{
    /// <summary>The login page's alerts show in the program's tips dialog; other dialogs are Chromium's.</summary>
    class JsDialogHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            // Only alert is taken over. Confirm, prompt and before-unload dialogs stay with
            // Chromium (false).
            if (dialogType != CefJsDialogType.Alert) return false;
            ChromiumWebBrowser owner = (ChromiumWebBrowser)chromiumWebBrowser;
            // BeginInvoke keeps the CEF thread from blocking on the modal dialog. The page's
            // alert() waits until Continue runs after the dialog closes.
            owner.Dispatcher.BeginInvoke(new Action(() =>
            {
                GameTipsDialogWindow win = new GameTipsDialogWindow(messageText);
                win.Owner = Window.GetWindow(owner);
                win.ShowDialog();
                callback.Continue(true);
            }));
            // true means handled, and the callback is answered later.
            return true;
        }

        public bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }

        public void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
