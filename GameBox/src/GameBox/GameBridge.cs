/*
 * Answers script calls from the game play page. Two of the calls only log their JSON.
 * WINIE_Localstorage replies through a page-named callback with a Base64 description of the game
 * configured in GameGlobal's gameConfig. WINIE_OpenWithSystemBrowser passes web links to the
 * system's default browser.
 */
using CefSharp;
using CefSharp.WinForms;
using GameBox.From;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalnoTia.Utils;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace GameBox
{
    class GameBridge
    {
        private GamePlayForm gamePlayForm;
        private ChromiumWebBrowser browser;

        public GameBridge(GamePlayForm gamePlayForm, ChromiumWebBrowser browser)
        {
            this.gamePlayForm = gamePlayForm;
            this.browser = browser;
        }


        public void WINIE_GetXiaoUrl(string json)
        {
            Console.WriteLine("GetXiaoUrl");
            Console.WriteLine(json);
        }

        public void WINIE_SetGameMsg(string json)
        {
            Console.WriteLine("SetGameMsg");
            Console.WriteLine(json);
        }

        public void WINIE_Localstorage(string json)
        {
            JObject o = JObject.Parse(json);
            string action = (string)o["action"];
            action = Encoding.Default.GetString(Convert.FromBase64String(action));
            string key = (string)o["key"];
            key = Encoding.Default.GetString(Convert.FromBase64String(key));
            string type = (string)o["type"];
            type = Encoding.Default.GetString(Convert.FromBase64String(type));

            string callbackFunction = (string)o["callback"];
            string gameHost = GameGlobal.share.gameConfig.playHost.Replace("https://", "");
            var data = new
            {
                ket = GameGlobal.share.gameConfig.gameName,
                iconUrl = "//" + gameHost + "/gamebox/" + GameGlobal.share.gameConfig.webVersion + "/static/games/" + GameGlobal.share.gameConfig.gameId + "/icon.jpg",
                bigIconUrl = "//" + gameHost + "/gamebox/" + GameGlobal.share.gameConfig.webVersion + "/static/games/" + GameGlobal.share.gameConfig.gameId + "/list.jpg",
                smallIconUrl = "//" + gameHost + "/gamebox/" + GameGlobal.share.gameConfig.webVersion + "/static/games/" + GameGlobal.share.gameConfig.gameId + "/smallload.jpg",
                serverListUrl = "//odp3.gameportal.example/api/game/serverlist?gamecode=" + GameGlobal.share.gameConfig.gameId + "&uid={uid}",
                canCreateGame = 1,
                cssUrl = "//" + gameHost + "/gamebox/" + GameGlobal.share.gameConfig.webVersion + "/static/css/oas." + GameGlobal.share.gameConfig.gameId + ".css",
                gameIndex = "2",
                newsListUrl = "//odp3.gameportal.example/api/game/gbox-news?gamecode=" + GameGlobal.share.gameConfig.gameId
            };

            string encodeData = JsonConvert.SerializeObject(data);
            // The JSON is Base64-encoded with Encoding.Default, the same encoding used to decode
            // the request fields, and is wrapped as {"data": ...} before it goes to the callback.
            encodeData = Convert.ToBase64String(Encoding.Default.GetBytes(encodeData));

            var result = new
            {
                data = encodeData
            };
            string resultStr = JsonConvert.SerializeObject(result);
            Console.WriteLine("LocalStorage");
            Console.WriteLine(callbackFunction + ":" + resultStr);
            callbackFunction = callbackFunction + "('{0}')";

            callbackFunction = string.Format(callbackFunction, resultStr);
            // The script runs through gamePlayForm.Invoke, so it executes on the form's thread.
            gamePlayForm.Invoke(new Action(() =>
            {
                browser.GetMainFrame().ExecuteJavaScriptAsync(callbackFunction);
            }));
        }
        /// <summary>
        /// Accepts only absolute http or https URLs and ignores anything else without a message, so
        /// no file path or other scheme is passed to the shell. Launch errors are written to the
        /// console instead of being thrown.
        /// </summary>
        public void WINIE_OpenWithSystemBrowser(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                // 使用默认的浏览器打开URL  
                ProcessStartInfo startInfo = new ProcessStartInfo(url)
                {
                    UseShellExecute = true
                };
                // Because UseShellExecute is true, the shell hands the URL to the default browser
                // instead of treating it as a program path.
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // 处理可能发生的异常，例如URL无效或没有相关的应用程序可以处理URL  
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }
    }
}
