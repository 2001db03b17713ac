using System;
using Xunit;

// The OAuth helper and the forms are shared by the whole program: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameBox.Tests
{
    static class Setup
    {
        public static string B64(string s)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }
    }
}
