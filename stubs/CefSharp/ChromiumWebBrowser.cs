// Stand-in for CefSharp's two ChromiumWebBrowser controls (see CefSharp.cs): a Windows Forms
// control and a WPF element that keep their address and request context and show no page.
using System;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : System.Windows.Forms.Control, IWebBrowser
    {
        private readonly Browser browser;

        public ChromiumWebBrowser(string address = "", IRequestContext requestContext = null)
        {
            Address = address;
            browser = new Browser(() => Address, requestContext);
        }

        public string Address { get; private set; }
        public IRequestContext RequestContext => browser.RequestContext;
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IBrowserSettings BrowserSettings { get; } = new BrowserSettings();
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { } remove { } }

        public void Load(string url)
        {
            Address = url;
        }

        public IBrowser GetBrowser() => browser;
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : System.Windows.Controls.Control, IWebBrowser
    {
        private Browser browser;

        public ChromiumWebBrowser()
        {
        }

        public string Address { get; set; }
        public IRequestContext RequestContext { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IBrowserSettings BrowserSettings { get; } = new BrowserSettings();
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { } remove { } }

        public void Load(string url)
        {
            Address = url;
        }

        /// <summary>Created on first use, in the request context set by then.</summary>
        public IBrowser GetBrowser() => browser ?? (browser = new Browser(() => Address, RequestContext));

        public void Dispose()
        {
        }
    }
}
