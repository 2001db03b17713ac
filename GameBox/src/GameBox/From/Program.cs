using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Markup;
using CefSharp;
using GalnoTia.Utils;
using GameBox.Utils;

namespace GameBox.From
{
    class Program
    {
        /// <summary>The name this program logs in under, handed to the OAuth pages.</summary>
        public const string appScheme = "gamebox";

        /// <summary>
        /// Starts the browser engine and the WPF application with the configured language's
        /// strings, and shows the login window. The application outlives the login window: it
        /// ends when the game window closes, or through the login window's close button.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Cef.Initialize(new CefSettings { CachePath = GameGlobal.share.gameConfig.browserCachePath() });
            System.Windows.Forms.Application.EnableVisualStyles();
            WindowsFormsHost.EnableWindowsFormsInterop();

            System.Windows.Application app = new System.Windows.Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            Uri language = new Uri(GameResource.resourceRoot() + "Resource/Language/" + GameGlobal.share.gameConfig.language + ".xaml", UriKind.Relative);
            app.Resources.MergedDictionaries.Add((ResourceDictionary)XamlReader.Load(System.Windows.Application.GetResourceStream(language).Stream));
            app.Run(new LoginWindow());
            Cef.Shutdown();
        }
    }
}
