// Stand-in for CefSharp, the Chromium engine (a renderer, not rebuilt here): only the types and
// members that GameBox calls, in CefSharp's own namespaces. Nothing is loaded or rendered: a
// browser keeps its address and request context, a frame keeps the scripts sent to it in order,
// a request context's cookie manager keeps its cookies, and bound objects are kept by name. The
// handler interfaces carry the members that GameBox implements; the stand-in never calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CefSharp
{
    public enum CefReturnValue { Cancel = 0, Continue = 1, ContinueAsync = 2 }

    public enum UrlRequestStatus { Unknown = 0, Success = 1, IoPending = 2, Canceled = 3, Failed = 4 }

    public enum CefState { Default = 0, Enabled = 1, Disabled = 2 }

    public enum FilterStatus { NeedMoreData = 0, Done = 1, Error = 2 }

    public enum WindowOpenDisposition { Unknown = 0, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow }

    public enum CefJsDialogType { Alert = 0, Confirm = 1, Prompt = 2 }

    public enum CefMenuCommand { NotFound = -1 }

    [Flags]
    public enum CefEventFlags { None = 0 }

    public interface IRequest { string Url { get; set; } }

    public interface IResponse { int StatusCode { get; set; } }

    public interface IRequestCallback : IDisposable { void Continue(bool allow); void Cancel(); }

    public interface ICookieAccessFilter { }

    public interface IResourceHandler : IDisposable { }

    public interface IPopupFeatures { }

    public interface IWindowInfo { }

    public interface IContextMenuParams { }

    public interface IRunContextMenuCallback : IDisposable { }

    public interface IMenuModel { bool Clear(); }

    public interface IJsDialogCallback : IDisposable { void Continue(bool success, string userInput = ""); }

    public interface IResponseFilter : IDisposable
    {
        bool InitFilter();
        FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten);
    }

    public interface IResourceRequestHandler : IDisposable
    {
        ICookieAccessFilter GetCookieAccessFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        IResourceHandler GetResourceHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);
        bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);
        bool OnProtocolExecution(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
        bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback);
        void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface ICompletionCallback : IDisposable
    {
        bool IsDisposed { get; }
        void OnComplete();
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ISetCookieCallback : IDisposable { void OnComplete(bool success); }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }

        internal Cookie Copy()
        {
            return (Cookie)MemberwiseClone();
        }
    }

    public interface ICookieManager
    {
        bool SetCookie(string url, Cookie cookie, ISetCookieCallback callback = null);
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    /// <summary>Keeps cookies in memory, one per domain, path and name.</summary>
    internal class CookieManager : ICookieManager
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public bool SetCookie(string url, Cookie cookie, ISetCookieCallback callback = null)
        {
            Cookie c = cookie.Copy();
            if (string.IsNullOrEmpty(c.Domain)) c.Domain = new Uri(url).Host;
            if (string.IsNullOrEmpty(c.Path)) c.Path = "/";
            lock (cookies)
            {
                cookies.RemoveAll(o => o.Domain == c.Domain && o.Path == c.Path && o.Name == c.Name);
                cookies.Add(c);
            }
            callback?.OnComplete(true);
            return true;
        }

        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            List<Cookie> all;
            lock (cookies) all = new List<Cookie>(cookies);
            for (int i = 0; i < all.Count; i++)
            {
                bool delete = false;
                bool more = visitor.Visit(all[i].Copy(), i, all.Count, ref delete);
                if (delete) lock (cookies) cookies.Remove(all[i]);
                if (!more) break;
            }
            return true;
        }
    }

    public class RequestContextSettings
    {
        public bool PersistSessionCookies { get; set; }
        public bool PersistUserPreferences { get; set; }
        public string CachePath { get; set; }
    }

    public interface IRequestContext
    {
        ICookieManager GetCookieManager(ICompletionCallback callback);
    }

    public class RequestContext : IRequestContext
    {
        private readonly ICookieManager cookieManager = new CookieManager();

        public RequestContextSettings Settings { get; }

        public RequestContext() : this(new RequestContextSettings()) { }

        public RequestContext(RequestContextSettings settings)
        {
            Settings = settings;
        }

        /// <summary>As in Chromium, the callback runs once the store is ready, after this returns.</summary>
        public ICookieManager GetCookieManager(ICompletionCallback callback)
        {
            if (callback != null) Task.Run(() => callback.OnComplete());
            return cookieManager;
        }
    }

    public class CefSettings
    {
        public string CachePath { get; set; }
    }

    public static class Cef
    {
        private static readonly RequestContext global = new RequestContext();

        public static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        public static void Shutdown()
        {
        }

        public static IRequestContext GetGlobalRequestContext()
        {
            return global;
        }
    }

    public class BindingOptions
    {
        public static BindingOptions DefaultBinder => new BindingOptions();

        public bool CamelCaseJavascriptNames { get; set; } = true;
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
        bool IsBound(string name);
    }

    internal class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            objects.Add(name, objectToBind);
        }

        public bool IsBound(string name)
        {
            return objects.ContainsKey(name);
        }
    }

    public interface IBrowserSettings
    {
        CefState ApplicationCache { get; set; }
        uint BackgroundColor { get; set; }
    }

    public class BrowserSettings : IBrowserSettings
    {
        public CefState ApplicationCache { get; set; }
        public uint BackgroundColor { get; set; }
    }

    public interface IFrame : IDisposable
    {
        bool IsMain { get; }
        string Url { get; }
        IBrowser Browser { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IBrowserHost : IDisposable
    {
        IRequestContext RequestContext { get; }
    }

    public interface IBrowser : IDisposable
    {
        IFrame MainFrame { get; }
        IBrowserHost GetHost();
        void Reload(bool ignoreCache = false);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        IBrowserSettings BrowserSettings { get; }
        ILifeSpanHandler LifeSpanHandler { get; set; }
        IContextMenuHandler MenuHandler { get; set; }
        IJsDialogHandler JsDialogHandler { get; set; }
        IRequestHandler RequestHandler { get; set; }
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        void Load(string url);
        IBrowser GetBrowser();
    }

    public static class WebBrowserExtensions
    {
        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser.GetBrowser().MainFrame;
        }

        public static IBrowserHost GetBrowserHost(this IWebBrowser browser)
        {
            return browser.GetBrowser().GetHost();
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }

        public static void Reload(this IWebBrowser browser, bool ignoreCache)
        {
            browser.GetBrowser().Reload(ignoreCache);
        }
    }

    /// <summary>
    /// The browser behind both ChromiumWebBrowser controls: its address, request context, main
    /// frame with the scripts sent to it, and how often it was reloaded.
    /// </summary>
    public class Browser : IBrowser, IBrowserHost, IFrame
    {
        private readonly List<string> scripts = new List<string>();

        internal Browser(Func<string> address, IRequestContext requestContext)
        {
            this.address = address;
            RequestContext = requestContext ?? Cef.GetGlobalRequestContext();
        }

        private readonly Func<string> address;

        public IRequestContext RequestContext { get; }

        public int ReloadCount { get; private set; }

        public bool ReloadIgnoredCache { get; private set; }

        public IList<string> Scripts { get { lock (scripts) return scripts.ToArray(); } }

        public IFrame MainFrame => this;

        public bool IsMain => true;

        public string Url => address();

        IBrowser IFrame.Browser => this;

        public IBrowserHost GetHost() => this;

        public void Reload(bool ignoreCache = false)
        {
            ReloadCount++;
            ReloadIgnoredCache = ignoreCache;
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1)
        {
            lock (scripts) scripts.Add(code);
        }

        public void Dispose()
        {
        }
    }
}
