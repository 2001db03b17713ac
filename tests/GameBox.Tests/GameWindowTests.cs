using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CefSharp.WinForms;
using GameBox.TabControl;
using GameBox.UI.Main.From.Base;
using Xunit;

namespace GameBox.Tests
{
    /// <summary>The game window's tab strip and the dialogs' frame (GamePlayForm itself needs the WPF application).</summary>
    public class GameWindowTests
    {
        private static ChromiumWebBrowser browser(string url)
        {
            return new ChromiumWebBrowser(url);
        }

        private static CefSharp.Browser engine(ChromiumWebBrowser browser)
        {
            return (CefSharp.Browser)browser.GetBrowser();
        }

        [Fact]
        public void TabsShowTheSelectedBrowserAndClosingOneDisposesIt()
        {
            using (Form form = new Form())
            {
                Panel panel = new Panel();
                BrowserTabHeader strip = new BrowserTabHeader { browserPanel = panel };
                form.Controls.Add(strip);
                form.Controls.Add(panel);
                form.Show();
                TabHeader a = new TabHeader("alice", null, browser("https://a.example/"));
                TabHeader b = new TabHeader("bob", null, browser("https://b.example/"));
                TabHeader blank = new TabHeader("+", null, null);
                strip.addTabItem(a);
                strip.addTabItem(b);
                strip.addTabItem(blank);

                Assert.Same(blank, strip.selectedTabItem());
                strip.selectTabItem(a);
                Assert.True(a.browser.Visible);
                Assert.False(b.browser.Visible);

                strip.removeTabItem(blank);
                Assert.Same(a, strip.selectedTabItem());
                ChromiumWebBrowser closed = a.browser;
                strip.removeTabItem(a);
                strip.removeTabItem(a);
                Assert.True(closed.IsDisposed);
                Assert.DoesNotContain(closed, panel.Controls.Cast<Control>());
                Assert.Same(b, strip.selectedTabItem());
                Assert.True(b.browser.Visible);

                strip.reloadAllBrowsers(true);
                Assert.Equal(1, engine(b.browser).ReloadCount);
                Assert.True(engine(b.browser).ReloadIgnoredCache);
            }
        }

        [Fact]
        public void TheDialogFramesCloseButtonClosesTheDialog()
        {
            BaseDialogForm dialog = new BaseDialogForm();
            dialog.Show();
            Control close = (Control)typeof(BaseDialogForm).GetField("naviCloseButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(close, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Assert.True(dialog.IsDisposed);
        }
    }
}
