using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CefSharp;

namespace GameBox.Handler
{
    /// <summary>
    /// Passes a Facebook OAuth or graphql response through unchanged, and raises
    /// FacebookLoginComplete once with the access token that it carries.
    /// </summary>
    class CustomResponseFilter : IResponseFilter
    {
        public event Action<string> FacebookLoginComplete;

        /// <summary>
        /// The OAuth dialog redirects with access_token=…; graphql answers "access_token":"…". A
        /// token counts once the character after it has arrived.
        /// </summary>
        private static readonly Regex oauthToken = new Regex(@"access_token=(\w+)(?=\W)");
        private static readonly Regex graphqlToken = new Regex(@"\\?""access_token\\?""\s*:\s*\\?""(\w+)(?=\W)");

        private readonly Regex tokenPattern;
        private readonly MemoryStream received = new MemoryStream();
        private bool found = false;

        public CustomResponseFilter(string url)
        {
            tokenPattern = url.Contains("/api/graphql/") ? graphqlToken : oauthToken;
        }

        public bool InitFilter()
        {
            return true;
        }

        public FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten)
        {
            if (dataIn == null)
            {
                dataInRead = 0;
                dataOutWritten = 0;
                return FilterStatus.Done;
            }
            // What dataOut has no room for is handed in again on the next call.
            byte[] buffer = new byte[Math.Min(dataIn.Length, dataOut.Length)];
            int read = dataIn.Read(buffer, 0, buffer.Length);
            dataOut.Write(buffer, 0, read);
            received.Write(buffer, 0, read);
            dataInRead = read;
            dataOutWritten = read;

            Match match = tokenPattern.Match(Encoding.UTF8.GetString(received.ToArray()));
            if (!found && match.Success)
            {
                found = true;
                FacebookLoginComplete?.Invoke(match.Groups[1].Value);
            }
            return read < dataIn.Length ? FilterStatus.NeedMoreData : FilterStatus.Done;
        }

        public void Dispose()
        {
            received.Dispose();
        }
    }
}
