/*
 * Builds the login screen, which hosts an embedded Chromium page at the configured login URL and
 * exposes a LoginBridge object to that page's script as "external". Popups that the page requests
 * open in a child window whose request handler passes back a login token. The child window is then
 * closed and script built from the token runs in the main page. Once the window has loaded, it
 * runs a silent update check whenever the date stored in a flag file differs from today.
 */
using CefSharp;
using CefSharp.Wpf;
using GameBox.Bridge;
using GameBox.Handler;
using GameBox.Utils;
using GalnoTia.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using IoPath = System.IO.Path;

namespace GameBox
{
    public partial class LoginWindow
    {
        /// <summary>
        /// This is the login page browser. popupRequested declares a local with the same name, so
        /// the browser used in FacebookLoginComplete is always this one.
        /// </summary>
        public ChromiumWebBrowser browser = new ChromiumWebBrowser();
        /// <summary>
        /// Only the most recent popup is kept here; FacebookLoginComplete closes it.
        /// </summary>
        private Window popupWindow = null;

        /// <summary>
        /// Created with autoCheck true, so the daily check shows a dialog only when an update is
        /// found.
        /// </summary>
        ClientUpdate clientUpdate;

        public LoginWindow()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            if (GameGlobal.CURRENT_PRE_GAME_ID == GameGlobal.PRE_LEGEND_GAME_ID)
            {
                this.minimizedButton.Style = this.Resources["MyButton"] as Style;
                this.minimizedButton.Width = 20;
                this.minimizedButton.Height = 20;
                this.minimizedButton.Margin = new Thickness(0, 110, 38, 0);

                this.closeButton.Style = this.Resources["MyButton"] as Style;
                this.closeButton.Width = 20;
                this.closeButton.Height = 20;
                this.closeButton.Margin = new Thickness(0, 116, 16, 0);
            }

            this.Title = GameGlobal.share.gameConfig.gameName;
            this.Icon = GameResource.gameWindowIcon();
            this.backgroundImage.Source = GameResource.loginBackgroundImage();

            GameGlobal.share.addVisibleWindow(this);

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen; 

            clientUpdate = new ClientUpdate(this, true);

            // Deferring the check to Loaded means the window is on screen before any update dialog
            // is positioned against it.
            this.Loaded += (sender, e) =>
            {
                checkClientUpdate();
            };

            initBrowser();
        }

        void initBrowser()
        {
            CefSharp.BindingOptions bindingOptions = CefSharp.BindingOptions.DefaultBinder;
            bindingOptions.CamelCaseJavascriptNames = false;

            // Passing false registers the bridge for synchronous binding rather than as a
            // promise-based object; the binding options keep its member names exactly as declared
            // in C#.
            browser.JavascriptObjectRepository.Register("external", new LoginBridge(this), false, bindingOptions);
            browser.MenuHandler = new BrowserContextMenuHandler();
            browser.BrowserSettings.ApplicationCache = CefSharp.CefState.Disabled;

            var browserLifeSpanHandler = new LoginBrowserLifeSpanHandler();
            // The lifespan handler reports popup URLs through this event, and popupRequested opens
            // them.
            browserLifeSpanHandler.popupRequested += new Action<string>(popupRequested);
            browser.LifeSpanHandler = browserLifeSpanHandler;
            browser.JsDialogHandler = new JsDialogHandler();

            // The fixed margin and size place the page over the background; the variant shifts it
            // 13 pixels right and 8 down.
            this.browser.Margin = new Thickness(180, 67, 0, 0);

            if (GameGlobal.CURRENT_PRE_GAME_ID == GameGlobal.PRE_LEGEND_GAME_ID)
            {
                this.browser.Margin = new Thickness(193, 75, 0, 0);
            }

            this.browser.Width = 609;
            this.browser.Height = 364;
            this.browser.Address = GameGlobal.share.gameConfig.loginUrl();
            this.mainGrid.Children.Add(browser);
        }

        void popupRequested(string url)
        {
            ChromiumWebBrowser browser = new ChromiumWebBrowser();
            browser.Address = url;

            CustomRequestHandler requestHandler = new CustomRequestHandler();
            browser.RequestHandler = requestHandler;
            requestHandler.FacebookLoginComplete += new Action<string>(FacebookLoginComplete);

            browser.FrameLoadEnd += FacebookFix.OnFrameLoadEnd;

            popupWindow = new Window();
            popupWindow.Content = browser;
            popupWindow.ResizeMode = ResizeMode.NoResize;
            popupWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            popupWindow.Width = 585;
            popupWindow.Height = 670;
            popupWindow.Owner = this;
            popupWindow.Icon = this.Icon;

            // Disabling the owner makes the non-blocking Show behave modally. The Closed handler
            // re-enables it however the popup ends.
            this.IsEnabled = false;

            popupWindow.Closed += (sender, e) =>
            {
                this.IsEnabled = true;
            };

            popupWindow.Show();
        }

        void FacebookLoginComplete(string accessToken)
        {
            // The request handler may call back off the UI thread, so the close is marshalled
            // through the Dispatcher. popupWindow is null if no popup was ever opened.
            this.Dispatcher.Invoke(new Action(() =>
            {
                popupWindow?.Close();
            }));

            string js = FacebookFix.generateSuccessJavascript(accessToken);

            // The script runs in the login page field, not in the closed popup.
            CefSharp.WebBrowserExtensions.ExecuteScriptAsync(browser, js);
        }

        void checkClientUpdate()
        {
            // The flag file holds only a yyyy-MM-dd string. A check runs when the file is missing
            // or holds any other text.
            DateTime currentDate = DateTime.Now;
            string currentDateStr = currentDate.ToString("yyyy-MM-dd");

            string updateFlagFilePath = GalnoTia.Utils.GameGlobal.share.gameConfig.updateShowedPath();

            if (!File.Exists(updateFlagFilePath))
            {
                string folder = IoPath.GetDirectoryName(updateFlagFilePath);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                FileStream fileStream = new FileStream(updateFlagFilePath, FileMode.Create, FileAccess.ReadWrite);
                fileStream.Close();

                File.WriteAllText(updateFlagFilePath, currentDateStr);

                // The date is written before the request, so a failed check is not retried until
                // the date changes.
                clientUpdate.sendUpdateRequest();
            }
            else
            {
                string cachedDateStr = File.ReadAllText(updateFlagFilePath);
                if (cachedDateStr != currentDateStr)
                {
                    File.WriteAllText(updateFlagFilePath, currentDateStr);
                    clientUpdate.sendUpdateRequest();
                }
            }
        }

        private void Button_Min_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            // The app exits only if no game play form exists; otherwise that form keeps it
            // running.
            this.Close();

            if (GalnoTia.Utils.GameGlobal.share.gamePlayForm == null)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void Move_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
