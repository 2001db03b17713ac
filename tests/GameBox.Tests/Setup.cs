using System;
using System.IO;
using Xunit;

// GameGlobal, the OAuth server and the user's files are shared by the whole program: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameBox.Tests
{
    static class Setup
    {
        /// <summary>The user's files go to a folder of the test run's own (Mono keeps ApplicationData under XDG_CONFIG_HOME).</summary>
        public static string UserFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gamebox-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            return dir;
        }

        public static string B64(string s)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }
    }
}
