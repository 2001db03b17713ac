// A plain stand-in for the game portal server (a game's server, not rebuilt here), for running the launcher on this machine.
// Usage: GamePortal.exe FOLDER [PORT]   (PORT 0 or none: pick a free one). Prints the address it listens on, on 127.0.0.1 over http.
// GET  /godot/chibi_pc2/NAME  serves FOLDER/NAME (launcher.json, version.json, patch and launcher files), honouring byte ranges.
// POST /godot/api/register    takes JSON {"user","pass"} and header X-Game-Build; 200 when it registers the user, else 4xx
//                             {"error": "update" | "username" | "weak" | "exists"}. Registered users are kept while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

static class Portal
{
    static string root;
    static readonly HashSet<string> users = new HashSet<string>();

    static void Main(string[] args)
    {
        root = Path.GetFullPath(args[0]);
        int port = args.Length > 1 ? int.Parse(args[1]) : 0;
        if (port == 0) { var t = new TcpListener(IPAddress.Loopback, 0); t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop(); }
        var l = new HttpListener(); l.Prefixes.Add("http://127.0.0.1:" + port + "/"); l.Start();
        Console.WriteLine("http://127.0.0.1:" + port);
        while (true) { var c = l.GetContext(); ThreadPool.QueueUserWorkItem(delegate { try { Handle(c); } catch { } finally { c.Response.Close(); } }); }
    }

    static void Handle(HttpListenerContext c)
    {
        string path = c.Request.Url.AbsolutePath;
        Console.WriteLine(c.Request.HttpMethod + " " + path + " " + c.Request.Headers["Range"]);
        if (c.Request.HttpMethod == "POST" && path == "/godot/api/register") { Register(c); return; }
        string file = Path.Combine(root, Path.GetFileName(path));
        if (!path.StartsWith("/godot/chibi_pc2/") || !File.Exists(file)) { c.Response.StatusCode = 404; return; }
        using (var fs = File.OpenRead(file))
        {
            long from = 0, to = fs.Length - 1;
            Match m = Regex.Match(c.Request.Headers["Range"] ?? "", @"^bytes=(\d+)-(\d*)$");
            if (m.Success)
            {
                from = long.Parse(m.Groups[1].Value); if (m.Groups[2].Value != "") to = Math.Min(to, long.Parse(m.Groups[2].Value));
                if (from > to) { c.Response.StatusCode = 416; c.Response.AddHeader("Content-Range", "bytes */" + fs.Length); return; }
                c.Response.StatusCode = 206; c.Response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + fs.Length);
            }
            c.Response.ContentLength64 = to - from + 1;
            fs.Position = from;
            byte[] buf = new byte[65536]; long left = to - from + 1; int n;
            while (left > 0 && (n = fs.Read(buf, 0, (int)Math.Min(buf.Length, left))) > 0) { c.Response.OutputStream.Write(buf, 0, n); left -= n; }
        }
    }

    static void Register(HttpListenerContext c)
    {
        var js = new JavaScriptSerializer();
        string err = null, user = "", pass = "";
        try
        {
            var j = (Dictionary<string, object>)js.DeserializeObject(new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd());
            user = j["user"] as string ?? ""; pass = j["pass"] as string ?? "";
        }
        catch { err = "bad request"; }
        int latest = 0, build;
        string vj = Path.Combine(root, "version.json");
        if (File.Exists(vj))
        {
            var v = js.DeserializeObject(File.ReadAllText(vj)) as Dictionary<string, object>; object o;
            if (v != null && (v.TryGetValue("latest", out o) || v.TryGetValue("build", out o))) latest = Convert.ToInt32(o);
        }
        if (err != null) { }
        else if (!int.TryParse(c.Request.Headers["X-Game-Build"], out build) || build < latest) err = "update";
        else if (!Regex.IsMatch(user, "^[a-z0-9_]{4,16}$")) err = "username";
        else if (pass.Length < 6) err = "weak";
        else lock (users) if (!users.Add(user)) err = "exists";
        c.Response.StatusCode = err == null ? 200 : err == "exists" ? 409 : err == "update" ? 426 : 400;
        c.Response.ContentType = "application/json";
        byte[] body = Encoding.UTF8.GetBytes(js.Serialize(err == null ? (object)new { ok = true, user = user } : new { error = err }));
        c.Response.OutputStream.Write(body, 0, body.Length);
    }
}
