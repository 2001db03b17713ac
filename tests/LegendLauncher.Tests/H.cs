using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Helpers: temp folders, the portal stand-in, LEGEND_* settings, and the launcher's form driven through reflection.
static class H
{
    public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly Type LF = Type.GetType("LForm, LegendLauncher", true);
    public static readonly JavaScriptSerializer J = new JavaScriptSerializer();
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static string Tmp() { string d = Path.Combine(Path.GetTempPath(), "lltest_" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }
    public static void Rm(string d) { try { Directory.Delete(d, true); } catch { } }

    // Sets the launcher's settings for this process (and the processes it starts); clears the rest.
    public static void Env(params string[] kv)
    {
        foreach (string k in new[] { "LEGEND_LAUNCHER_ROOT", "LEGEND_PAGE", "LEGEND_LJ", "LEGEND_NOPATCH", "LEGEND_AUTOSTART", "LEGEND_GAME_EXE", "LEGEND_GAME_ARGS", "LEGEND_PORTAL", "CHIBI_EXIT_EARLY" })
            Environment.SetEnvironmentVariable(k, null);
        Environment.SetEnvironmentVariable("LEGEND_NOSELFUP", "1");   // in-process: never swap the test host
        Environment.SetEnvironmentVariable("LEGEND_PORTAL", "http://127.0.0.1:" + FreePort());  // no portal unless given
        for (int i = 0; i < kv.Length; i += 2) Environment.SetEnvironmentVariable(kv[i], kv[i + 1]);
    }
    public static int FreePort() { var t = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); t.Start(); int p = ((System.Net.IPEndPoint)t.LocalEndpoint).Port; t.Stop(); return p; }

    // Writes a file into dir and returns its version.json entry.
    public static Dictionary<string, object> Put(string dir, string name, int size, int seed = 1)
    {
        var b = new byte[size]; new Random(seed).NextBytes(b); File.WriteAllBytes(Path.Combine(dir, name), b);
        return new Dictionary<string, object> { { "file", name }, { "size", size }, { "md5", Md5(b) } };
    }
    public static string Md5(byte[] b) { var sb = new StringBuilder(); foreach (byte x in MD5.Create().ComputeHash(b)) sb.Append(x.ToString("x2")); return sb.ToString(); }
    public static void Json(string path, object o) { File.WriteAllText(path, J.Serialize(o)); }

    // The launcher's window, shown; Pump runs its message loop until cond holds or ms pass.
    public static Form Form() { var f = (Form)Activator.CreateInstance(LF, true); f.Show(); return f; }
    public static bool Pump(Func<bool> cond, int ms = 30000)
    {
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); if (cond()) return true; Thread.Sleep(10); }
        return false;
    }
    public static bool Ready(Form f) { return Pump(() => (bool)G(f, "ready") && !G<string>(f, "stText").StartsWith("กำลัง")); }
    public static object G(object o, string name) { return Field(o, name).GetValue(o); }
    public static T G<T>(object o, string name) { return (T)G(o, name); }
    public static void S(object o, string name, object v) { Field(o, name).SetValue(o, v); }
    static FieldInfo Field(object o, string name) { for (Type t = o.GetType(); t != null; t = t.BaseType) { var f = t.GetField(name, All); if (f != null) return f; } throw new MissingFieldException(name); }
    public static object Call(object o, string name, params object[] a) { return (o as Type ?? o.GetType()).GetMethod(name, All).Invoke(o is Type ? null : o, a); }
    public static Control Page(Form f, string k) { return ((Dictionary<string, Control>)G(f, "pages"))[k]; }
}

// The portal stand-in, started from the test's folder on a free port; its request lines are kept in Log.
sealed class Portal : IDisposable
{
    public readonly string Dir = H.Tmp(), Url;
    readonly StringBuilder log = new StringBuilder();
    readonly Process p;
    public Portal()
    {
        var up = new ManualResetEvent(false); string url = null;
        p = new Process { StartInfo = new ProcessStartInfo(Path.Combine(H.Bin, "GamePortal.exe"), "\"" + Dir + "\" 0") { UseShellExecute = false, RedirectStandardOutput = true } };
        p.OutputDataReceived += (s, e) => { lock (log) { if (url == null) { url = e.Data; up.Set(); } else log.AppendLine(e.Data); } };
        p.Start(); p.BeginOutputReadLine();
        Assert.True(up.WaitOne(15000), "portal did not start");
        Url = url;
    }
    public string Log { get { lock (log) return log.ToString(); } }
    public string F(string name) { return Path.Combine(Dir, name); }
    public void Dispose() { try { p.Kill(); p.WaitForExit(5000); } catch { } H.Rm(Dir); }
}
