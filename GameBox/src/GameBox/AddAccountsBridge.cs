/*
 * Handles account requests from the page shown in the embedded ChromiumWebBrowser and collects
 * that browser's cookies after a login. Most requests parse a JSON argument, update AccountManage
 * and save it, then answer by running a JavaScript function whose name the page supplied in a
 * callback field. A successful login runs in this order: WINIE_LoginOK, then OnComplete once the
 * cookie manager is ready, then Visit for each cookie. On the last cookie, Visit opens a game tab
 * with the collected cookies and closes this window. WINIE_LoginCliekMultyButton sets how many
 * logins a batch expects, and the counters in GameGlobal decide when the window closes.
 */
using CefSharp;
using CefSharp.WinForms;
using GameBox.Utils;
using GameBox.TabControl;
using GameBox.UI.Main.From;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalnoTia.utlis.entities;
using GalnoTia.Utils;
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Web;

namespace GameBox
{
    /// <summary>
    /// This instance is its own cookie visitor and its own completion callback, so the cookie
    /// manager reports back to the object that holds the collected cookies and loginUser.
    /// </summary>
    class AddAccountsBridge : ICookieVisitor, IDisposable,ICompletionCallback
    {
        private Form ownerForm;
        private ChromiumWebBrowser browser;
        private GameBox.TabControl.TabHeader tabHeader;
        private ICookieManager cookieManager;

        /// <summary>
        /// Holds the cookies that Visit gathers for the current login. WINIE_LoginOK clears it
        /// before each walk, so one login's cookies do not carry over into the next.
        /// </summary>
        private List<Cookie> cookies = new List<Cookie>();
        private LoginUser loginUser;
        /// <summary>
        /// Set when a Facebook login names a user already in loginAllUsers. Visit then shows a
        /// notice instead of opening a tab, and resets the flag.
        /// </summary>
        private bool fbRelogin = false;

        public AddAccountsBridge(Form ownerForm, ChromiumWebBrowser browser, GameBox.TabControl.TabHeader tabHeader)
        {
            this.ownerForm = ownerForm;
            this.browser = browser;
            this.tabHeader = tabHeader;
        }
        /// <summary>
        /// Replaces this window with the common login dialog. The form closes at once, and after a
        /// short pause the dialog opens on the game play form's thread, owned by this form's former
        /// owner. ownerForm must be an AddAccountsForm, because its tabHeader is read through a
        /// cast. The form is disposed only after ShowDialog returns, which is after the login
        /// dialog closes.
        /// </summary>
        public void WINIE_XiaoAdd()
        {
            browser.Invoke(new Action(() => {

                // The owner is read before Close, so the new dialog can still be parented to the
                // window that owned this one.
                Form main = ownerForm.Owner;
                ownerForm.Close();
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(180);
                    GalnoTia.Utils.GameGlobal.share.gamePlayForm.Invoke(new Action(() =>
                    {
                        TabHeader tab = ((AddAccountsForm)ownerForm).tabHeader;
                        CommonLoginForm loginForm = new CommonLoginForm(tab);
                        loginForm.StartPosition = FormStartPosition.CenterParent;
                        loginForm.Owner = main;
                        loginForm.ShowDialog();
                        ownerForm.Dispose();
                    }));
                });

            }));
           
        }
        
        /// <summary>
        /// Records a successful login. The account JSON is added and saved, and the user joins
        /// loginAllUsers unless it is a Facebook login for a username already in the list.
        /// Requesting the cookie manager with this object as the callback leads to OnComplete and
        /// then Visit, which finish the login.
        /// </summary>
        public void WINIE_LoginOK(string json)
        {
            browser.Invoke(new Action(() =>
            {
                // A login is counted only during a batch whose size WINIE_LoginCliekMultyButton
                // set. For a batch of 3, the third login brings the counter to 3, and Visit then
                // closes the window.
                if (GameGlobal.SmallUserOpenCount != 0)
                {
                    GameGlobal.SmallUserAlreadyOpenCount++;
                }
                JObject o = JObject.Parse(json);
                AccountManage.getInstance().AddSmallUser(o);
                AccountManage.getInstance().SaveFile();
                loginUser = new LoginUser(json, false);
                if (loginUser.type == "fb")
                {
                    for (int i = 0; i < GameGlobal.share.loginAllUsers.Count; i++)
                    {
                        if (loginUser.username == GameGlobal.share.loginAllUsers[i].username)
                        {
                            fbRelogin = true;
                        }
                    }

                }
                if (!fbRelogin)
                {
                    GameGlobal.share.loginAllUsers.Add(loginUser);
                }

                // Cleared before the new cookie walk starts, so Visit collects only the cookies
                // present after this login.
                cookies.Clear();
                cookieManager = browser.GetBrowserHost().RequestContext.GetCookieManager(this);
            }));
        }

        /// <summary>
        /// Runs the OAuth flow and passes the returned token to the page's window.gameboxFBLogin.
        /// JavaScriptStringEncode keeps quotes in the token from ending the single-quoted script
        /// literal.
        /// </summary>
        public void WINIE_LoginFacebook(string url)
        {
            OAuthHelper.StartOAuthLogin(url, token =>
            {
                browser.Invoke(new Action(() => {
                    string function = "window.gameboxFBLogin('" + HttpUtility.JavaScriptStringEncode(token) + "')";
                    browser.GetMainFrame().ExecuteJavaScriptAsync(function);
                }));

            });

        }

        /// <summary>
        /// Changes an account's description from the JSON and saves the store. It then answers the
        /// named callback with a JSON object whose code field is the Base64 form of "1": for a
        /// callback named cb, the script run is cb('{"code":"..."}').
        /// </summary>
        public void WINIE_XiaoChgDiscrition(string json)
        {
            browser.Invoke(new Action(() =>
            {
                JObject o = JObject.Parse(json);
                AccountManage.getInstance().ChangeXiaoDesc(o);
                AccountManage.getInstance().SaveFile();
                string callbackFunction = (string)o["callback"];
                callbackFunction = callbackFunction + "('{0}')";
                JObject backdata = new JObject();
                backdata.Add("code", AccountManage.getInstance().Base64Encode("1"));
                callbackFunction = string.Format(callbackFunction, JsonConvert.SerializeObject(backdata));
                browser.GetMainFrame().ExecuteJavaScriptAsync(callbackFunction);
            }));      
        }

        /// <summary>
        /// Passes the string from GetRunningList to the page's callback as its single argument,
        /// built the same way as the reply in WINIE_XiaoChgDiscrition.
        /// </summary>
        public void WINIE_GetRuningList(string json)
        {
            browser.Invoke(new Action(() =>
            {
                JObject o = JObject.Parse(json);             
                string result = AccountManage.getInstance().GetRunningList();
                Console.WriteLine(result);
                string callbackFunction = (string)o["callback"];
                callbackFunction = callbackFunction + "('{0}')";

                callbackFunction = string.Format(callbackFunction, result);
                browser.GetMainFrame().ExecuteJavaScriptAsync(callbackFunction);
            }));

        }        

        /// <summary>
        /// Answers the page's callback with the account list that GetXiaoHaoList returns when
        /// called with two empty strings.
        /// </summary>
        public void WINIE_XiaoInitData(string json)
        {
            browser.Invoke(new Action(() =>
            {
                JObject o = JObject.Parse(json);
                Console.WriteLine("Xiaoinit data");
                string result = AccountManage.getInstance().GetXiaoHaoList("","");
                Console.WriteLine(result);
                string callbackFunction = (string)o["callback"];
                callbackFunction = callbackFunction + "('{0}')";
                
                callbackFunction = string.Format(callbackFunction, result);
                browser.GetMainFrame().ExecuteJavaScriptAsync(callbackFunction);
            }));
        }

        /// <summary>
        /// Deletes the account named in the username field, saves the store, and replies with code
        /// set to the Base64 form of "true".
        /// </summary>
        public void WINIE_XiaoDel(string json)
        {
            browser.Invoke(new Action(() =>
            {
                JObject o = JObject.Parse(json);
                Console.WriteLine("XiaoDel");
                Console.WriteLine(json);
                string callbackFunction = (string)o["callback"];
                string xname = (string)o["username"];
                AccountManage.getInstance().DelXiao(xname);
                AccountManage.getInstance().SaveFile();

                callbackFunction = callbackFunction + "('{0}')";
                JObject backdata = new JObject();
                backdata.Add("code", AccountManage.getInstance().Base64Encode("true"));
                callbackFunction = string.Format(callbackFunction, JsonConvert.SerializeObject(backdata));
                browser.GetMainFrame().ExecuteJavaScriptAsync(callbackFunction);
            }));        
        }

        /// <summary>
        /// Called when the cookie manager is ready. If WINIE_LoginOK has not yet stored the manager
        /// when this runs, it asks for one again with this callback, which leads to another
        /// OnComplete. Otherwise it starts the walk that calls Visit for each cookie.
        /// </summary>
        public void OnComplete()
        {
            if (cookieManager == null)
            {
                cookieManager = browser.GetBrowserHost().RequestContext.GetCookieManager(this);
            }
            else
            {
                cookieManager.VisitAllCookies(this);
            }
        }
        /// <summary>
        /// Collects each cookie and puts the login token into the oas_user cookie. CefSharp passes
        /// count as a zero-based index, so count == total - 1 marks the last cookie: with total 4,
        /// the final work runs at count 3. Returning true keeps the walk going, and deleteCookie
        /// stays false, so no cookie is removed.
        /// </summary>
        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            if (cookie.Name == "oas_user")
            {
                cookie.Value = loginUser.token;
            }

            cookies.Add(cookie);
            if (count == total - 1 && loginUser != null)
            {
                browser.Invoke(new Action(() =>
                {
                    Form childForm = browser.FindForm();
                    // The tab work runs only when the browser's form has an owner.
                    if (childForm.Owner != null)
                    {
                        if (fbRelogin)
                        {
                            string logined = GameGlobal.localized("game_logined");
                            NewConfirmCloseForm form = new NewConfirmCloseForm(logined.Replace("{uname}", loginUser.username), false);
                            form.Owner = ownerForm;
                            form.Icon = ownerForm.Icon;
                            form.StartPosition = FormStartPosition.CenterParent;
                            form.ShowDialog();
                            form.Activate();
                            fbRelogin = false;
                        }
                        else
                        {
                            // Each user gets its own request context, with a cache path under the
                            // browser cache folder named after the username, so tabs for different
                            // accounts keep separate cookies and sessions.
                            string url = GameGlobal.share.gameConfig.playUrl(loginUser);
                            RequestContext requestContext = new RequestContext(new RequestContextSettings()
                            {
                                PersistSessionCookies = true,
                                PersistUserPreferences = true,
                                CachePath = GameGlobal.share.gameConfig.browserCachePath() + "\\" + loginUser.username
                            });
                            // The cookies collected during this walk are handed to the new tab for
                            // this user.
                            GameGlobal.share.gamePlayForm.addNaviBarItem(url, requestContext, cookies, loginUser);
                            if (GameGlobal.SmallUserOpenCount != 0)
                            {
                                // Only the first login of a batch removes the adding tab; later
                                // logins in the batch skip this step.
                                if (GameGlobal.SmallUserAlreadyOpenCount == 1)
                                {
                                    BrowserTabHeader btabHeader = GameGlobal.share.gamePlayForm.browserTabHeader;
                                    btabHeader.removeTabItem(tabHeader);
                                }

                                // When the last expected login arrives, the window closes and both
                                // counters reset to zero, so the next batch starts from nothing.
                                if (GameGlobal.SmallUserOpenCount == GameGlobal.SmallUserAlreadyOpenCount)
                                {                                 
                                    browser.FindForm().Close();
                                    GameGlobal.SmallUserAlreadyOpenCount = 0;
                                    GameGlobal.SmallUserOpenCount = 0;
                                    // Disposal waits 500 ms on another task and then runs on the
                                    // game play form's thread, after Close has had time to finish.
                                    // FindForm is checked first because the control may no longer
                                    // be on a form.
                                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        GameGlobal.share.gamePlayForm.Invoke(new Action(() =>
                                        {
                                            if (browser.FindForm() != null)
                                            {
                                                browser.FindForm().Dispose();
                                            }                                           
                                        }));
                                    });
                                    
                                }
                            }
                            else
                            {
                                // A single login outside a batch removes the tab, closes the
                                // window and disposes it after the same delay.
                                BrowserTabHeader btabHeader = GameGlobal.share.gamePlayForm.browserTabHeader;
                                btabHeader.removeTabItem(tabHeader);
                                browser.FindForm().Close();
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    System.Threading.Thread.Sleep(500);
                                    GameGlobal.share.gamePlayForm.Invoke(new Action(() =>
                                    {
                                        if (browser.FindForm() != null)
                                        {
                                            browser.FindForm().Dispose();
                                        }
                                    }));
                                });
                            }
                           
                            
                        }
                    }
                }));
            }
            return true;
        }
        /// <summary>
        /// Only records that Dispose was called, which IsDisposed reports; nothing is released.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;

        }
        private bool _isDisposed;
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }


        /// <summary>
        /// Shows a Base64-encoded UTF-8 message on the owner form's thread. When a callback field
        /// is present, a confirm dialog receives the browser and the callback name. Without one, an
        /// empty message shows nothing, and a message that parses as a JSON object is not shown
        /// either, so only plain text reaches the dialog.
        /// </summary>
        public void WINIE_ShowMsgBox(string json)
        {
            ownerForm.Invoke(new Action(() => {
                JObject o = JObject.Parse(json);
                string message = (string)o["message"];
                if (o.ContainsKey("callback"))
                {
                    string callback = (string)o["callback"];
                    message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
                    NewConfirmCloseForm form = new NewConfirmCloseForm(message, true);
                    form.browser = browser;
                    form.callback = callback;
                    form.Owner = ownerForm;
                    form.Icon = ownerForm.Icon;
                    form.StartPosition = FormStartPosition.CenterParent;
                    form.ShowDialog();
                    form.Activate();
                }
                else
                {
                    if (message != null && message.Length > 0)
                    {
                        message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
                        try
                        {
                            // The parse is only a test: a JsonReaderException means the text is
                            // not a JSON object, and only then is it displayed.
                            JObject.Parse(message);
                        }
                        catch (JsonReaderException)
                        {
                            NewConfirmCloseForm form = new NewConfirmCloseForm(message, false);
                            form.Owner = ownerForm;
                            form.Icon = ownerForm.Icon;
                            form.StartPosition = FormStartPosition.CenterParent;
                            form.ShowDialog();
                            form.Activate();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Replaces the global LocalStorage with one built from the JSON. This runs on the calling
        /// thread, not through Invoke.
        /// </summary>
        public void WINIE_Localstorage(string json)
        {
            JObject o = JObject.Parse(json);
            GameGlobal.share.LocalStorage = new LocalStorage(o);
            Console.WriteLine("SetGameMsg");
            Console.WriteLine(json);
        }

        /// <summary>
        /// Stores how many logins the next batch will open, decoded from Base64. int.Parse throws
        /// if the decoded text is not a number.
        /// </summary>
        public void WINIE_LoginCliekMultyButton(string json)
        {
            browser.Invoke(new Action(() =>
            {
                JObject o = JObject.Parse(json);
                Console.WriteLine("Click All");
                Console.WriteLine(json);
                int clickcount = int.Parse(AccountManage.getInstance().Base64Decode((string)o["count"]));
                GameGlobal.SmallUserOpenCount = clickcount;
            }));
        }
    }
}
