using System;
using System.Diagnostics;
using GameBox.From;

namespace GalnoTia.Utils
{
    /// <summary>
    /// OAuth 辅助类
    /// </summary>
    public static class OAuthHelper
    {
        private static readonly object _lock = new object();
        private static OAuthLoopbackServer _server;
        public static string RedirectUriParamName { get; set; } = "redirect_uri";

        /// <summary>
        /// 启动 OAuth 登录流程 (使用本地服务器，回调配置化)
        /// </summary>
        /// <param name="authUrl">OAuth 授权 URL (不包含 redirect_uri)</param>
        /// <param name="onTokenReceived">获取到 token 时的回调</param>
        public static void StartOAuthLogin(string authUrl, Action<string> onTokenReceived)
        {
            // Only one login can be pending. Starting again disposes the previous server, and its
            // callback never arrives.
            lock (_lock)
            {
                // 停止之前的服务器（如果存在）
                _server?.Dispose();
                _server = new OAuthLoopbackServer();

                // 启动随机端口的本地服务器
                _server.Start();

                // 订阅回调事件
                _server.CallbackReceived += result =>
                {
                    // A success that has only a code and no token is not forwarded. The server
                    // still stops, so any single callback ends the flow.
                    if (result.Success && !string.IsNullOrEmpty(result.Token))
                    {
                        // Runs on the listener's thread pool thread, not the UI thread.
                        onTokenReceived?.Invoke(result.Token);
                    }
                    StopServer();
                };

                // 构建带 state 和回调 URI 的 OAuth URL（回调 URI 通过配置的参数名自动追加）
                var separator = authUrl.Contains("?") ? "&" : "?";
                var fullUrl = authUrl + separator + "scheme=" + Program.appScheme + "&state=" + _server.State + "&" + RedirectUriParamName + "=" + Uri.EscapeDataString(_server.RedirectUri);

                // 打开系统默认浏览器
                try
                {
                    Process.Start(new ProcessStartInfo(fullUrl) { UseShellExecute = true });
                }
                catch (Exception)
                {
                    // If the browser can't be launched, the listener is released before the
                    // exception goes back to the caller.
                    StopServer();
                    throw;
                }
            }
        }

        /// <summary>
        /// 获取当前 OAuth 服务器的回调 URI
        /// </summary>
        public static string CurrentRedirectUri
        {
            get
            {
                lock (_lock)
                {
                    return _server?.RedirectUri;
                }
            }
        }

        /// <summary>
        /// 是否有活跃的 OAuth 服务器
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                lock (_lock)
                {
                    return _server != null;
                }
            }
        }

        /// <summary>
        /// 停止 OAuth 服务器
        /// </summary>
        public static void StopServer()
        {
            lock (_lock)
            {
                _server?.Dispose();
                _server = null;
            }
        }
    }
}
