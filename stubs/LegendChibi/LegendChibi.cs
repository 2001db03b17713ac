// A plain stand-in for the game engine executable LegendChibi.exe that the launcher starts (not the game).
// It appends the arguments it was started with as one line to LegendChibi.args beside itself,
// writes "fraction|text" progress lines and then "done" into the file that CHIBI_LAUNCH names, as the
// launcher's Watch reads them, and exits. With CHIBI_EXIT_EARLY=1 it exits after the first line, before "done".
using System;
using System.IO;
using System.Threading;

static class Chibi
{
    static void Main(string[] args)
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LegendChibi.args"), string.Join(" ", args) + "\n");
        string prog = Environment.GetEnvironmentVariable("CHIBI_LAUNCH");
        if (string.IsNullOrEmpty(prog)) return;
        foreach (string line in new[] { "0.3|loading", "0.8|entering", "done" })
        {
            Thread.Sleep(300);
            File.WriteAllText(prog, line);
            if (Environment.GetEnvironmentVariable("CHIBI_EXIT_EARLY") == "1") return;
        }
        Thread.Sleep(300);
    }
}
