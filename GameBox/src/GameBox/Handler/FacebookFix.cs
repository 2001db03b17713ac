using System.Web;
using CefSharp;

namespace GameBox.Handler
{
    /// <summary>The Facebook popup's pages, and the script that hands its token to the login page.</summary>
    class FacebookFix
    {
        /// <summary>
        /// The popup is a plain window rather than a browser popup, so Facebook's pages lay out for
        /// a full browser window: each loaded page is fitted to the window's width.
        /// </summary>
        public static void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.IsMain && e.Url.Contains("facebook.com"))
            {
                e.Frame.ExecuteJavaScriptAsync("document.documentElement.style.overflowX='hidden';document.body.style.minWidth='0';");
            }
        }

        /// <summary>The login page's own Facebook entry, as the bridges call it.</summary>
        public static string generateSuccessJavascript(string token)
        {
            return "window.gameboxFBLogin('" + HttpUtility.JavaScriptStringEncode(token) + "')";
        }
    }
}
