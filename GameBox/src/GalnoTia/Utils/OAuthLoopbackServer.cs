using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Web;

namespace GalnoTia.Utils
{
    /// <summary>
    /// OAuth 回调服务器
    /// </summary>
    public class OAuthLoopbackServer : IDisposable
    {
        #region Fields

        private HttpListener _listener;
        private CancellationTokenSource _cts;
        private readonly object _lock = new object();

        #endregion

        #region Properties

        /// <summary>
        /// 监听端口
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// 回调路径 (例如: /auth/google)
        /// </summary>
        public string CallbackPath { get; set; } = "/auth";

        /// <summary>
        /// 完整的回调 URI
        /// </summary>
        public string RedirectUri => "http://127.0.0.1:" + Port + CallbackPath;

        /// <summary>
        /// 本次登录的 state，授权 URL 带上，回调必须原样带回
        /// </summary>
        public string State { get; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// 成功后的 HTML 响应
        /// </summary>
        public string SuccessHtml { get; set; } = @"
<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8'>
    <title>Authorization Success</title>
    <style>
        body { font-family: Arial, sans-serif; display: flex; justify-content: center; align-items: center; height: 100vh; margin: 0; background: #1a1a2e; color: #eee; }
        .container { text-align: center; padding: 40px; background: #16213e; border-radius: 10px; box-shadow: 0 4px 20px rgba(0,0,0,0.3); }
        .icon { font-size: 60px; margin-bottom: 20px; }
        h1 { margin: 0 0 10px 0; color: #4ecca3; }
        p { color: #aaa; }
    </style>
</head>
<body>
    <div class='container'>
        <div class='icon'>✓</div>
        <h1>Authorization Successful</h1>
        <p>You can close this window now.</p>
    </div>
    <script>setTimeout(function(){ window.close(); }, 2000);</script>
</body>
</html>";

        /// <summary>
        /// 失败后的 HTML 响应
        /// </summary>
        public string ErrorHtml { get; set; } = @"
<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8'>
    <title>Authorization Failed</title>
    <style>
        body { font-family: Arial, sans-serif; display: flex; justify-content: center; align-items: center; height: 100vh; margin: 0; background: #1a1a2e; color: #eee; }
        .container { text-align: center; padding: 40px; background: #16213e; border-radius: 10px; box-shadow: 0 4px 20px rgba(0,0,0,0.3); }
        .icon { font-size: 60px; margin-bottom: 20px; }
        h1 { margin: 0 0 10px 0; color: #e74c3c; }
        p { color: #aaa; }
    </style>
</head>
<body>
    <div class='container'>
        <div class='icon'>✗</div>
        <h1>Authorization Failed</h1>
        <p>{ERROR_MESSAGE}</p>
    </div>
</body>
</html>";

        #endregion

        #region Public Methods

        /// <summary>
        /// 启动服务器 (自动分配端口)
        /// </summary>
        /// <returns>实际使用的端口号</returns>
        public int Start()
        {
            return Start(0);
        }

        /// <summary>
        /// 启动服务器
        /// </summary>
        /// <param name="preferredPort">优先使用的端口号，0 表示自动分配</param>
        /// <returns>实际使用的端口号</returns>
        public int Start(int preferredPort)
        {
            lock (_lock)
            {
                // Calling Start again while listening returns the current port and ignores
                // preferredPort.
                if (_listener != null && _listener.IsListening)
                {
                    return Port;
                }

                // 先尝试随机端口范围内的可用端口
                Port = preferredPort > 0 ? preferredPort : FindAvailablePort();

                _listener = new HttpListener();
                _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                _cts = new CancellationTokenSource();

                try
                {
                    _listener.Start();
                }
                catch (HttpListenerException ex)
                {
                    // 端口被占用，尝试其他端口
                    if (preferredPort > 0)
                    {
                        // 优先端口失败，回退到随机端口
                        Port = FindAvailablePort();
                        // This retry reuses _cts. If it fails, the HttpListenerException
                        // propagates unwrapped.
                        _listener = new HttpListener();
                        _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                        _listener.Start();
                    }
                    else
                    {
                        throw new InvalidOperationException("无法启动HTTP服务器: " + ex.Message, ex);
                    }
                }

                // 开始接收请求
                Task.Run(() => ListenLoop(_cts.Token));

                return Port;
            }
        }

        /// <summary>
        /// 查找可用端口 (更安全的随机范围)
        /// </summary>
        private int FindAvailablePort(int minPort = 49152, int maxPort = 65535)
        {
            // 49152–65535 is the dynamic/private port range. After 50 failed random probes, the OS
            // assigns a port through port 0.
            var random = new Random();
            int maxAttempts = 50;

            for (int i = 0; i < maxAttempts; i++)
            {
                int port = random.Next(minPort, maxPort + 1);
                if (IsPortAvailable(port))
                    return port;
            }

            // 回退：使用系统自动分配
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int allocatedPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return allocatedPort;
        }

        /// <summary>
        /// 检查端口是否可用
        /// </summary>
        private bool IsPortAvailable(int port)
        {
            try
            {
                // The probe binds a TCP listener on loopback and releases it immediately.
                var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 等待回调 (阻塞，带超时)
        /// </summary>
        /// <param name="timeoutSeconds">超时时间（秒）</param>
        /// <returns>OAuth 结果，超时返回 null</returns>
        public OAuthResult WaitForCallback(int timeoutSeconds = 120)
        {
            // Blocks the calling thread for up to timeoutSeconds and returns null on timeout. A
            // callback that arrived before this call is not seen.
            OAuthResult result = null;
            var waitHandle = new ManualResetEvent(false);

            Action<OAuthResult> handler = r =>
            {
                result = r;
                waitHandle.Set();
            };

            CallbackReceived += handler;

            try
            {
                if (waitHandle.WaitOne(TimeSpan.FromSeconds(timeoutSeconds)))
                {
                    return result;
                }
                return null; // 超时
            }
            finally
            {
                CallbackReceived -= handler;
            }
        }

        /// <summary>
        /// 异步等待回调
        /// </summary>
        public Task<OAuthResult> WaitForCallbackAsync(int timeoutSeconds = 120)
        {
            // Completes with null when the timeout fires. Whichever of callback and timeout comes
            // first wins, because TrySetResult ignores the later one. Continuations may run inline
            // on the thread raising CallbackReceived.
            var tcs = new TaskCompletionSource<OAuthResult>();
            var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));

            Action<OAuthResult> handler = null;
            handler = r =>
            {
                CallbackReceived -= handler;
                // Disposing the source here also stops its timer, so the timeout registration does
                // not fire afterwards.
                cts.Dispose();
                tcs.TrySetResult(r);
            };

            cts.Token.Register(() =>
            {
                CallbackReceived -= handler;
                tcs.TrySetResult(null);
            });

            CallbackReceived += handler;

            return tcs.Task;
        }

        /// <summary>
        /// 停止服务器
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                // Cancel happens first so the loop does not ask for another request. Stopping the
                // listener makes the pending GetContextAsync throw, which the loop treats as its
                // exit.
                _cts?.Cancel();
                if (_listener != null && _listener.IsListening)
                {
                    _listener.Stop();
                    _listener.Close();
                }
                _listener = null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// 收到回调时触发
        /// </summary>
        public event Action<OAuthResult> CallbackReceived;

        #endregion

        #region Private Methods

        /// <summary>
        /// async void, so an exception escaping here would not reach any caller. Every exception
        /// type is caught inside the loop.
        /// </summary>
        private async void ListenLoop(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested && _listener != null && _listener.IsListening)
            {
                try
                {
                    var context = await _listener.GetContextAsync();
                    // Requests are handled one at a time. A slow CallbackReceived handler delays
                    // the next request.
                    ProcessRequest(context);
                }
                catch (HttpListenerException)
                {
                    // 监听已停止
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (Exception)
                {
                    // 继续监听
                }
            }
        }

        private void ProcessRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;

            try
            {
                // 检查是否匹配回调路径
                if (!request.Url.AbsolutePath.Equals(CallbackPath, StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }

                // 解析查询参数
                var query = HttpUtility.ParseQueryString(request.Url.Query);

                // 不带本次 state 的回调不是本次登录发起的
                if (query["state"] != State)
                {
                    response.StatusCode = 403;
                    response.Close();
                    return;
                }

                // 支持多种参数格式 (token/t/access_token/code)
                var result = new OAuthResult
                {
                    AllParameters = query,
                    Token = query["t"] ?? query["token"] ?? query["access_token"],
                    Code = query["code"],
                    Error = query["error"],
                    ErrorDescription = query["error_description"]
                };

                // 判断是否成功
                result.Success = !string.IsNullOrEmpty(result.Token) || !string.IsNullOrEmpty(result.Code);

                // 发送响应
                string html;
                if (result.Success)
                {
                    html = SuccessHtml;
                    response.StatusCode = 200;
                }
                else
                {
                    // The message is HTML-encoded before it goes into the page. If neither error
                    // field is present, it reads "Unknown error".
                    html = ErrorHtml.Replace("{ERROR_MESSAGE}",
                        HttpUtility.HtmlEncode(result.ErrorDescription ?? result.Error ?? "Unknown error"));
                    response.StatusCode = 400;
                }

                try
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(html ?? "");
                    response.ContentType = "text/html; charset=utf-8";
                    response.ContentLength64 = buffer.Length;
                    response.OutputStream.Write(buffer, 0, buffer.Length);
                }
                catch { }

                // Closed before the event so the browser gets its page even if a handler is slow
                // or throws.
                response.Close();

                // 触发事件
                CallbackReceived?.Invoke(result);
            }
            catch (Exception)
            {
                try
                {
                    response.StatusCode = 500;
                    response.Close();
                }
                catch { }
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// OAuth 回调结果
        /// </summary>
        public class OAuthResult
        {
            /// <summary>
            /// 是否成功
            /// </summary>
            public bool Success { get; set; }

            /// <summary>
            /// 访问令牌 (token/t/access_token)
            /// </summary>
            public string Token { get; set; }

            /// <summary>
            /// 授权码 (code)
            /// </summary>
            public string Code { get; set; }

            /// <summary>
            /// 错误码
            /// </summary>
            public string Error { get; set; }

            /// <summary>
            /// 错误描述
            /// </summary>
            public string ErrorDescription { get; set; }

            /// <summary>
            /// 所有查询参数
            /// </summary>
            public NameValueCollection AllParameters { get; set; }
        }

        #endregion

        #region IDisposable

        private bool _disposed = false;

        #endregion


        public void Dispose()
        {
            // Later calls return at once. _cts is disposed only after Stop has cancelled it.
            if (_disposed) return;
            _disposed = true;
            Stop();
            _cts?.Dispose();
        }
    }
}
