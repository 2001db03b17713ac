using CefSharp;
using System.Windows.Forms;

namespace GameBox.Handler
{
    /// <summary>
    /// 窗体中浏览器的生命周期：页面弹出的窗口改用系统浏览器打开；
    /// closeForm 为 true 时页面的 window.close() 关闭所在窗体，否则忽略
    /// </summary>
    class FormBrowserLifeSpanHandler : ILifeSpanHandler
    {
        private bool closeForm;

        public FormBrowserLifeSpanHandler(Form form, bool closeForm)
        {
            this.closeForm = closeForm;
        }

        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // true cancels Chromium's own popup, so the link opens only in the system browser.
            // newBrowser must be null.
            newBrowser = null;
            // 与游戏页的 WINIE_OpenWithSystemBrowser 相同（只开 http/https）；不碰界面，无需回到界面线程
            new GameBridge(null, null).WINIE_OpenWithSystemBrowser(targetUrl);
            return true;
        }

        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// 返回 false 时 CEF 向顶层窗体发送 WM_CLOSE，窗体随之关闭；返回 true 则不关闭
        /// </summary>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // closeForm true returns false, letting window.close() close the form.
            return !closeForm;
        }

        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
