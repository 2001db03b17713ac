/*
 * Handles the login page's calls: login success, Facebook login, local storage, the saved-user
 * list, message boxes and deletion of saved users. Work that touches the WPF window goes through
 * its Dispatcher, and each reply runs a callback script that the page names in its JSON. After a
 * login succeeds, the class asks the browser for its cookie manager and registers itself as the
 * completion callback. OnComplete then visits all cookies, and Visit collects them. After the last
 * cookie, it opens or reuses the game form, adds a play tab with a request context for that user,
 * and closes the login window after a short delay. Saved users live in a file encrypted with
 * AESHelper and the configured user key.
 */
using CefSharp;
using GameBox.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalnoTia.Utils;
using GalnoTia.utlis;
using GalnoTia.utlis.entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace GameBox.Bridge
{
    /// <summary>
    /// 这里并不是纯粹的 bridge
    /// </summary>
    class LoginBridge : ICookieVisitor, IDisposable, ICompletionCallback
    {
        /// <summary>
        /// Supplies both the Dispatcher and the browser that every reply is sent through.
        /// </summary>
        private LoginWindow loginWindow;
        private ICookieManager cookieManager;
        /// <summary>
        /// Grows with each Visit callback and is handed to addNaviBarItem along with the logged-in
        /// user.
        /// </summary>
        List<Cookie> cookies = new List<Cookie>();
        /// <summary>
        /// 用户用到几个配置，登陆用户名
        /// </summary>
        private LoginUser loginUser;
        public LoginBridge(LoginWindow loginWindow)
        {
            this.loginWindow = loginWindow;
        }

        /// <summary>
        /// Marks the account as the main user, saves it to the account store, and replies with a
        /// code that is the base64 of "1" ("MQ==") plus the token and the base64 of the UTF-8
        /// username.
        /// </summary>
        public void WINIE_LoginOK(string json)
        {
            loginWindow.Dispatcher.Invoke(new Action(() =>
            {
                JObject res = JObject.Parse(json);
                // The flag is added before the LoginUser is built and before AddMainUser runs, so
                // both of them see it.
                res.Add("isMain",true);
                LoginUser loginUser = new LoginUser(res);
                string jsonStr = JsonConvert.SerializeObject(new { code = Convert.ToBase64String(Encoding.Default.GetBytes("1")), token = loginUser.token, username = Convert.ToBase64String(Encoding.UTF8.GetBytes(loginUser.username)) });

                AccountManage.getInstance().AddMainUser(res);
                AccountManage.getInstance().SaveFile();

                var jsFunc = (string)res["callback"];
                jsFunc += "('{0}')";
                jsFunc = string.Format(jsFunc, jsonStr);
                loginWindow.browser.GetMainFrame().ExecuteJavaScriptAsync(jsFunc, "about:blank", 1);
                GameGlobal.share.loginUsers.Add(loginUser);
                GameGlobal.share.loginAllUsers.Add(loginUser);
                // Visit opens the game only after this field is set, so cookies that are visited
                // before a login are only collected.
                this.loginUser = loginUser;
                // The manager reports readiness through OnComplete on this object; that callback
                // then starts the cookie visit.
                cookieManager = loginWindow.browser.GetBrowserHost().RequestContext.GetCookieManager(this);
            }));

        }


        public void WINIE_LoginFacebook(string url)
        {
            // OAuthHelper hands back a token, which is passed to window.gameboxFBLogin on the UI
            // thread.
            OAuthHelper.StartOAuthLogin(url, (token) =>
            {
                loginWindow.Dispatcher.Invoke(new Action(() =>
                {
                    var rJs = $"window.gameboxFBLogin('{token}')";
                    loginWindow.browser.GetMainFrame().ExecuteJavaScriptAsync(rJs, "about:blank", 1);
                }));
            });
        }

        /// <summary>
        /// Runs on the caller's thread and replaces the global LocalStorage with the parsed object.
        /// </summary>
        public void WINIE_Localstorage(string json)
        {
            JObject res = JObject.Parse(json);
            GameGlobal.share.LocalStorage = new GalnoTia.utlis.entities.LocalStorage(res);
        }

        public void WINIE_InitBoxType(string json)
        {
        }

        /// <summary>
        /// 历史登陆记录
        /// </summary>
        /// <param name="json"></param>
        public void WINIE_InitUserData(string json)
        {
            // Replies with the decrypted saved-user list; a missing or empty cache file gives an
            // empty list, "[]".
            loginWindow.Dispatcher.Invoke(new Action(() =>
            {
                JObject res = JObject.Parse(json);

                String userCachePath = GameGlobal.share.gameConfig.loginUserCachePath();
                List<Object> userList = new List<Object>();
                if (File.Exists(userCachePath))
                {
                    String content = File.ReadAllText(userCachePath);
                    if (content.Length > 0)
                    {
                        content = AESHelper.AesDecrypt(content, GameGlobal.share.gameConfig.userSecretKey);
                        // The entries are read as plain objects and passed to the page unchanged.
                        userList = JsonConvert.DeserializeObject<List<Object>>(content);
                    }
                }

                String jsonStr = JsonConvert.SerializeObject(userList);
                var jsFunc = (string)res["callback"];
                jsFunc += "('{0}')";
                jsFunc = string.Format(jsFunc, System.Web.HttpUtility.JavaScriptStringEncode(jsonStr));
                loginWindow.browser.GetMainFrame().ExecuteJavaScriptAsync(jsFunc, "about:blank", 1);
            }));
        }

        public void WINIE_ShowMsgBox(string json)
        {
            loginWindow.Dispatcher.Invoke(new Action(() =>
            {
                JObject res = JObject.Parse(json);
                String message = (string)res["message"];
                // The message is base64 of UTF-8 text; a null or empty message shows nothing.
                if (message != null && message.Length > 0)
                {
                    message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
                    GameTipsDialogWindow win = new GameTipsDialogWindow(message, null);
                    win.Owner = this.loginWindow;
                    win.Icon = this.loginWindow.Icon;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the user closes the tip, which is owned by the login
                    // window and centred on it.
                    win.ShowDialog();
                }
            }));
        }

        /// <summary>
        /// Removes the first saved entry whose username matches and rewrites the encrypted file;
        /// the callback gets '1' whether or not the file or a match exists.
        /// </summary>
        public void WINIE_DelMainUser(string json)
        {
            loginWindow.Dispatcher.Invoke(new Action(() =>
            {
                JObject res = JObject.Parse(json);
                String userCachePath = GameGlobal.share.gameConfig.loginUserCachePath();
                if (File.Exists(userCachePath))
                {
                    String content = File.ReadAllText(userCachePath);
                    if (content.Length > 0)
                    {
                        content = AESHelper.AesDecrypt(content, GameGlobal.share.gameConfig.userSecretKey);
                        List<JObject> userList = JsonConvert.DeserializeObject<List<JObject>>(content);
                        foreach (JObject user in userList)
                        {
                            if ((string)user["username"] == (string)res["username"])
                            {
                                userList.Remove(user);
                                // The loop stops right after the list is changed, so enumeration
                                // never continues over the modified list and only the first match
                                // is removed.
                                break;
                            }
                        }
                        String jsonStr = JsonConvert.SerializeObject(userList);
                        jsonStr = AESHelper.AesEncrypt(jsonStr, GameGlobal.share.gameConfig.userSecretKey);
                        File.WriteAllText(userCachePath, jsonStr);
                    }
                }

                var jsFunc = (string)res["callback"];
                jsFunc += "('{0}')";
                jsFunc = string.Format(jsFunc, "1");
                loginWindow.browser.GetMainFrame().ExecuteJavaScriptAsync(jsFunc, "about:blank", 1);
            }));
        }

        /// <summary>
        /// cookie 管理器就绪后遍历所有 cookie
        /// </summary>
        public void OnComplete()
        {
            // If readiness is reported before WINIE_LoginOK has stored the manager, the manager is
            // requested again, and the second completion takes the visiting branch.
            if (cookieManager == null)
            {
                cookieManager = loginWindow.browser.GetBrowserHost().RequestContext.GetCookieManager(this);
            }
            else
            {
                cookieManager.VisitAllCookies(this);
            }
        }

        /// <summary>
        /// CefSharp calls Visit once per cookie with a zero-based count, so with a total of 3 the
        /// game opens at count 2, after every cookie is in the list.
        /// </summary>
        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            cookies.Add(cookie);

            //所有的cookie收集完毕后才进入
            if(count == total - 1 && loginUser != null)
            {
                GameBox.From.GamePlayForm gamePlayForm = GameGlobal.share.gamePlayForm;
                string playUrl = GameGlobal.share.gameConfig.playUrl(this.loginUser);
                RequestContext requestContext = new RequestContext(new RequestContextSettings
                {
                    PersistSessionCookies = true,
                    PersistUserPreferences = true,
                    CachePath = GameGlobal.share.gameConfig.browserCachePath() + "\\" + this.loginUser.username
                });
                // A new game form is created on the login window's dispatcher; an existing form is
                // reached through its own Invoke.
                if(GameGlobal.share.gamePlayForm == null)
                {
                    loginWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        gamePlayForm = new From.GamePlayForm();
                        gamePlayForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                        gamePlayForm.Show();
                        gamePlayForm.addNaviBarItem(playUrl, requestContext, cookies, this.loginUser);
                    }));
                }
                else
                {
                    gamePlayForm.Invoke(new Action(() => gamePlayForm.addNaviBarItem(playUrl, requestContext, cookies, this.loginUser)));
                }

                // The login window is closed from a background task after 500 ms, not inside the
                // cookie callback itself.
                Task.Factory.StartNew(new Action(() =>
                {
                    Thread.Sleep(500);
                    loginWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        loginWindow.Close();
                    }));

                }));
            }

            // Returning true continues the visit, and deleteCookie is left unset, so the cookies
            // are kept.
            return true;
        }

        private bool _isDisposed;
        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }
        /// <summary>
        /// Only sets the flag; nothing is released.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}
