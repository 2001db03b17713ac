/*
 * Serves calls from the about page's script back into the host. Each method marshals onto the
 * browser control's UI thread through Invoke before it touches forms or frames. Depending on the
 * call, it closes the hosting form, opens the official site as a new tab in the owning game form,
 * or passes configuration values to a script function named by the page. Two of the methods build
 * the site URL the same way, as officialHost, a slash and the language.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Windows.Forms;

namespace GameBox.Bridge
{
    class AboutBridge
    {
        /// <summary>
        /// The control whose containing form and main frame every method acts on.
        /// </summary>
        private ChromiumWebBrowser browser;

        public AboutBridge(ChromiumWebBrowser browser)
        {
            this.browser = browser;
        }

        /// <summary>
        /// 关闭所在窗口
        /// </summary>
        public void WINIE_DialogClose()
        {
            // Invoke waits until the delegate has run on the thread that owns the control, and
            // FindForm finds the form that contains the browser.
            browser.Invoke(new Action(() =>
            {
                browser.FindForm().Close();
            }));
        }

        public void WINIE_OpenAboutUrl()
        {
            browser.Invoke(new Action(() =>
            {
                string url = GalnoTia.Utils.GameGlobal.share.gameConfig.officialHost() +"/"+ GalnoTia.Utils.GameGlobal.share.gameConfig.language;
                Form form = browser.FindForm();
                // The URL is opened and the dialog closed only when a GamePlayForm owns the
                // dialog; otherwise the call does nothing.
                if (form.Owner != null && form.Owner is From.GamePlayForm)
                {
                    From.GamePlayForm parentForm = form.Owner as From.GamePlayForm;
                    // The new tab reuses the request context of the game form's current browser,
                    // so it shares that browser's session.
                    parentForm.addNaviBarItem(url, GalnoTia.Utils.GameGlobal.share.gamePlayForm.currentBrowser().GetBrowserHost().RequestContext, null, null);
                    browser.FindForm().Close();
                }
            }));

        }

        /// <summary>
        /// 给游戏初始化游戏信息
        /// </summary>
        /// <param name="funcName"></param>
        public void WINIE_AboutMsgIni(string funcName)
        {
            browser.Invoke(new Action(() =>
            {
                string copyHost = GalnoTia.Utils.GameGlobal.share.gameConfig.officialHost() + "/" + GalnoTia.Utils.GameGlobal.share.gameConfig.language;
                // The property names of the anonymous object become the JSON keys exactly as
                // spelled.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(new { clientVersion = GalnoTia.Utils.GameGlobal.share.gameConfig.clientVersion, copyright = GalnoTia.Utils.GameGlobal.share.gameConfig.copyright, officalHost = copyHost, aboutImageName = GalnoTia.Utils.GameGlobal.share.gameConfig.aboutImageName });

                var jsFunc = funcName + "('{0}')";
                // JavaScriptStringEncode escapes quotes and backslashes so the JSON fits inside
                // the single-quoted argument; for funcName "init" the script becomes
                // init('{\"clientVersion\":...}').
                jsFunc = string.Format(jsFunc, System.Web.HttpUtility.JavaScriptStringEncode(json));
                browser.GetMainFrame().ExecuteJavaScriptAsync(jsFunc, "about:blank", 1);
            }));

        }

    }

    /// <summary>
    /// These names match the three bridge methods above.
    /// </summary>
    public enum AboutInvokeFunc
    {
        WINIE_DialogClose,
        WINIE_AboutMsgIni,
        WINIE_OpenAboutUrl
    }

}
