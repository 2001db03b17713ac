using System;
using CefSharp;
using CefSharp.Wpf;

namespace GameBox.Handler
{
    /// <summary>
    /// The login page opens no native popup: popupRequested gets the popup's URL on the login
    /// window's thread instead.
    /// </summary>
    class LoginBrowserLifeSpanHandler : ILifeSpanHandler
    {
        public event Action<string> popupRequested;

        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            ((ChromiumWebBrowser)chromiumWebBrowser).Dispatcher.BeginInvoke(new Action(() => popupRequested?.Invoke(targetUrl)));
            return true;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // false lets the close proceed.
            return false;
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
