using System;
using CefSharp;

namespace GameBox.Handler
{
    /// <summary>
    /// The Facebook popup's requests: each gets a CustomResourceRequestHandler, whose response
    /// filter finds the access token; FacebookLoginComplete hands it on.
    /// </summary>
    class CustomRequestHandler : IRequestHandler
    {
        public event Action<string> FacebookLoginComplete;

        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        public IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            CustomResourceRequestHandler handler = new CustomResourceRequestHandler(request.Url);
            handler.FacebookLoginComplete += token => FacebookLoginComplete?.Invoke(token);
            return handler;
        }
    }
}
