using System.Collections.Generic;
using System.IO;
using System.Text;
using CefSharp;
using GameBox.Handler;
using Xunit;

namespace GameBox.Tests
{
    /// <summary>The Facebook popup: its requests' response filters pass the page through and find the token.</summary>
    public class FacebookPopupTests
    {
        private class Request : IRequest
        {
            public string Url { get; set; }
        }

        private static IResponseFilter filterFor(string url, List<string> tokens)
        {
            CustomRequestHandler handler = new CustomRequestHandler();
            handler.FacebookLoginComplete += tokens.Add;
            bool disable = false;
            IRequest request = new Request { Url = url };
            IResourceRequestHandler resource = handler.GetResourceRequestHandler(null, null, null, request, true, false, "", ref disable);
            return resource.GetResourceResponseFilter(null, null, null, request, null);
        }

        /// <summary>Feeds the body in chunks through an output buffer smaller than a chunk, as Chromium does.</summary>
        private static string run(IResponseFilter filter, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            MemoryStream passed = new MemoryStream();
            int at = 0;
            while (at < data.Length)
            {
                MemoryStream dataIn = new MemoryStream(data, at, System.Math.Min(16, data.Length - at));
                byte[] buffer = new byte[10];
                filter.Filter(dataIn, out long read, new MemoryStream(buffer), out long written);
                passed.Write(buffer, 0, (int)written);
                at += (int)read;
            }
            Assert.Equal(FilterStatus.Done, filter.Filter(null, out long none, new MemoryStream(), out none));
            return Encoding.UTF8.GetString(passed.ToArray());
        }

        [Fact]
        public void TheOAuthAndGraphqlResponsesHandOnTheTokenOnce()
        {
            var tokens = new List<string>();
            string oauth = "<script>location.href='https://login.example/#access_token=EAAOauth1&expires_in=5000';</script>";
            Assert.Equal(oauth, run(filterFor("https://www.facebook.com/v9.0/dialog/oauth?client_id=1", tokens), oauth));
            string graphql = "{\"data\":{\"access_token\":\"EAAGraph2\",\"other\":\"access_token=no\"}}";
            Assert.Equal(graphql, run(filterFor("https://www.facebook.com/api/graphql/", tokens), graphql));

            Assert.Equal(new[] { "EAAOauth1", "EAAGraph2" }, tokens);
        }

        [Fact]
        public void OtherPagesAreNotFiltered()
        {
            Assert.Null(filterFor("https://www.facebook.com/login.php", new List<string>()));
            Assert.Null(filterFor("https://login.example/dialog/oauth", new List<string>()));
        }
    }
}
