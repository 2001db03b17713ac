using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using GalnoTia.Utils;
using Xunit;

namespace GameBox.Tests
{
    /// <summary>
    /// The Facebook login's loopback OAuth: the auth page, in the system browser, calls back
    /// OAuthLoopbackServer's redirect URI; the test plays that browser.
    /// </summary>
    public class OAuthLoginTests : IDisposable
    {
        private readonly OAuthLoopbackServer server = new OAuthLoopbackServer();

        public void Dispose()
        {
            server.Dispose();
        }

        private static string get(string url, HttpStatusCode expected)
        {
            HttpWebResponse response;
            try { response = (HttpWebResponse)WebRequest.Create(url).GetResponse(); }
            catch (WebException e) { response = (HttpWebResponse)e.Response; }
            using (response)
            {
                Assert.Equal(expected, response.StatusCode);
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        [Fact]
        public async Task TokenOnTheCallbackReachesTheCaller()
        {
            server.Start();
            Assert.Equal("http://127.0.0.1:" + server.Port + "/auth", server.RedirectUri);
            Task<OAuthLoopbackServer.OAuthResult> result = server.WaitForCallbackAsync(10);

            Assert.Contains("Authorization Successful", get(server.RedirectUri + "?t=EAAB123&state=" + server.State, HttpStatusCode.OK));
            OAuthLoopbackServer.OAuthResult callback = await result;
            Assert.True(callback.Success);
            Assert.Equal("EAAB123", callback.Token);
        }

        [Fact]
        public async Task ErrorAnswersTheErrorPageAndHandsOnNoToken()
        {
            server.Start();
            Task<OAuthLoopbackServer.OAuthResult> result = server.WaitForCallbackAsync(10);

            string page = get(server.RedirectUri + "?error=access_denied&state=" + server.State + "&error_description=" + Uri.EscapeDataString("<User denied>"), HttpStatusCode.BadRequest);
            Assert.Contains("&lt;User denied&gt;", page);
            OAuthLoopbackServer.OAuthResult callback = await result;
            Assert.False(callback.Success);
            Assert.Null(callback.Token);
        }

        [Fact]
        public async Task AnotherPathOrATokenWithoutThisLoginsStateIsRefusedAndKeepsWaiting()
        {
            server.Start();
            Task<OAuthLoopbackServer.OAuthResult> result = server.WaitForCallbackAsync(1);

            get("http://127.0.0.1:" + server.Port + "/favicon.ico?t=x", HttpStatusCode.NotFound);
            get(server.RedirectUri + "?t=foreign", HttpStatusCode.Forbidden);
            get(server.RedirectUri + "?t=foreign&state=" + new OAuthLoopbackServer().State, HttpStatusCode.Forbidden);
            Assert.Null(await result);
            get(server.RedirectUri + "?code=c1&state=" + server.State, HttpStatusCode.OK);
        }

        [Fact]
        public void NoSystemBrowserStopsTheLoginAndHandsOnNothing()
        {
            bool called = false;
            Assert.ThrowsAny<Exception>(() => OAuthHelper.StartOAuthLogin("no-such-browser-page", token => called = true));
            Assert.False(OAuthHelper.IsRunning);
            Assert.Null(OAuthHelper.CurrentRedirectUri);
            Assert.False(called);
        }
    }
}
