using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// One test a job, each running the launcher's own code against the stand-ins.
public class JobTests : IDisposable
{
    readonly string tmp = H.Tmp();
    readonly List<Form> forms = new List<Form>();
    Form Open() { var f = H.Form(); forms.Add(f); return f; }
    public void Dispose()
    {
        foreach (var f in forms) if (!f.IsDisposed) f.Close();
        H.Env(); H.Rm(tmp);
        File.Delete(Path.Combine(Path.GetTempPath(), "legend_launch_" + Process.GetCurrentProcess().Id + ".txt"));   // left by a game that ended early
    }

    [Fact]
    public void Start_OpensHomeOrTheChosenPage_AndEndsReady()
    {
        H.Env("LEGEND_LAUNCHER_ROOT", tmp);
        var f = Open();
        Assert.True(H.Ready(f));
        Assert.Equal("home", H.G(f, "cur"));
        Assert.Equal("ออฟไลน์ · เข้าเกมด้วยเวอร์ชันในเครื่อง", H.G(f, "stText"));   // no portal
        H.Env("LEGEND_LAUNCHER_ROOT", tmp, "LEGEND_PAGE", "guide");
        var g = Open();
        Assert.Equal("guide", H.G(g, "cur"));
        Assert.True(H.Page(g, "guide").Visible);
    }

    [Fact]
    public void News_FromLauncherJson_ReplaceTheBuiltInOnes()
    {
        using (var p = new Portal())
        {
            H.Json(p.F("launcher.json"), new { news = new[] { new { d = "1 ม.ค.", t = "Season 2", b = "new map" }, new { d = "", t = "Patch notes", b = "fixes" } } });
            H.Env("LEGEND_LAUNCHER_ROOT", tmp, "LEGEND_PORTAL", p.Url, "LEGEND_NOPATCH", "1");
            var f = Open();
            Assert.True(H.Ready(f));
            var news = H.G<List<string[]>>(f, "news");
            Assert.Equal(new[] { "Season 2", "Patch notes" }, news.Select(n => n[1]));
            Assert.Equal(new[] { "1 ม.ค.", "Season 2", "new map" }, news[0]);
            var list = (Control)H.G(H.Page(f, "news"), "list");
            Assert.Equal(2, list.Controls.Count);
            Assert.Equal("Patch notes", list.Controls[1].Controls[0].Text);
        }
    }

    [Fact]
    public void SelfUpdate_SwapsInTheNewLauncherAndRestartsIt_AWrongMd5ChangesNothing()
    {
        using (var p = new Portal())
        {
            string app = Path.Combine(tmp, "app"), exe = Path.Combine(app, "LegendLauncher.exe");
            Directory.CreateDirectory(app);
            File.Copy(Path.Combine(H.Bin, "LegendLauncher.exe"), exe);
            File.Copy(Path.Combine(H.Bin, "LegendChibi.exe"), Path.Combine(app, "LegendChibi.exe"));
            byte[] nw = File.ReadAllBytes(exe).Concat(new byte[512]).ToArray();   // a different file that still runs
            File.WriteAllBytes(p.F("new.exe"), nw);
            string md5 = H.Md5(nw), old = H.Md5(File.ReadAllBytes(exe)), args = Path.Combine(app, "LegendChibi.args");
            Func<string, bool> run = delegate (string sum)
            {
                H.Json(p.F("launcher.json"), new { ver = "9.0", url = p.Url + "/godot/chibi_pc2/new.exe", md5 = sum, size = nw.Length });
                var si = new ProcessStartInfo(exe) { UseShellExecute = false };
                foreach (var kv in new Dictionary<string, string> { { "LEGEND_LAUNCHER_ROOT", tmp }, { "LEGEND_PORTAL", p.Url }, { "LEGEND_LJ", p.Url + "/godot/chibi_pc2/launcher.json" }, { "LEGEND_NOPATCH", "1" }, { "LEGEND_AUTOSTART", "1" }, { "LEGEND_NOSELFUP", null } })
                    if (kv.Value == null) si.EnvironmentVariables.Remove(kv.Key); else si.EnvironmentVariables[kv.Key] = kv.Value;
                File.Delete(args);
                using (var l = Process.Start(si))
                {
                    // the launcher that ends ready starts the game beside it (LEGEND_AUTOSTART) and closes when the game is done
                    bool ok = H.Pump(() => File.Exists(args) && File.ReadAllText(args).EndsWith("\n") && !File.Exists(exe + ".old"), 40000);
                    if (!l.WaitForExit(20000)) l.Kill();
                    return ok;
                }
            };
            Assert.True(run("0123456789abcdef0123456789abcdef"));
            Assert.Equal(old, H.Md5(File.ReadAllBytes(exe)));
            Assert.Equal(new[] { "LegendChibi.args", "LegendChibi.exe", "LegendLauncher.exe" }, Directory.GetFiles(app).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal));

            int seen = p.Log.Length;
            Assert.True(run(md5));
            Assert.Equal(md5, H.Md5(File.ReadAllBytes(exe)));                  // swapped in, .old removed at the next start
            Assert.Equal(1, p.Log.Substring(seen).Split('\n').Count(s => s.StartsWith("GET /godot/chibi_pc2/new.exe")));   // restarted with --updated: no second update
            Assert.Equal("\n", File.ReadAllText(args));                         // the game beside the launcher, no arguments
        }
    }

    [Fact]
    public void Patch_BridgeFirstThenTheChain_CleansOthers_AndFailuresEndInTheirMessages()
    {
        using (var p = new Portal())
        {
            string chain = Path.Combine(tmp, "patches", "chain");
            Directory.CreateDirectory(chain);
            var d269 = H.Put(p.Dir, "d269.pck", 300000, 2);
            File.WriteAllBytes(Path.Combine(chain, "d269.pck.part"), File.ReadAllBytes(p.F("d269.pck")).Take(100000).ToArray());
            File.WriteAllText(Path.Combine(chain, "stale.pck"), "x");
            d269["prev"] = 268; d269["build"] = 269;
            var d270 = H.Put(p.Dir, "d270.pck", 1000, 3); d270["prev"] = 269; d270["build"] = 270;
            var br = H.Put(p.Dir, "patch_268.pck", 2000, 4); br["build"] = 268;
            var info = new Dictionary<string, object> { { "pv", 2 }, { "latest", 270 }, { "bridge", br }, { "deltas", new[] { d269, d270 } } };
            H.Json(p.F("version.json"), info);
            H.Env("LEGEND_LAUNCHER_ROOT", tmp, "LEGEND_PORTAL", p.Url);
            var f = Open();
            Assert.True(H.Ready(f));
            Assert.Equal("พร้อมเล่น · เวอร์ชัน 270", H.G(f, "stText"));
            Assert.True(File.Exists(Path.Combine(tmp, "patches", "patch_268.pck")));      // the older local base (267) got the bridge first
            Assert.Equal(new[] { "chain.json", "d269.pck", "d270.pck" }, Directory.GetFiles(chain).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal));
            var cj = (Dictionary<string, object>)H.J.DeserializeObject(File.ReadAllText(Path.Combine(chain, "chain.json")));
            Assert.Equal(268, cj["bridge"]);
            Assert.Equal(new[] { "d269.pck", "d270.pck" }, ((object[])cj["files"]).Select(e => ((Dictionary<string, object>)e)["file"]));
            Assert.Contains("GET /godot/chibi_pc2/d269.pck bytes=100000-", p.Log);         // the .part was resumed
            Assert.Equal(File.ReadAllBytes(p.F("d269.pck")), File.ReadAllBytes(Path.Combine(chain, "d269.pck")));

            var d271 = H.Put(tmp, "d271.pck", 10, 5); d271["prev"] = 270; d271["build"] = 271;   // not on the portal
            info["latest"] = 271; info["deltas"] = new[] { d269, d270, d271 };
            H.Json(p.F("version.json"), info);
            var g = Open();
            Assert.True(H.Ready(g));
            Assert.Equal("ดาวน์โหลดแพตช์ไม่สำเร็จ · กดเริ่มเกมได้ (เกมจะลองโหลดเอง)", H.G(g, "stText"));
            Assert.False(File.Exists(Path.Combine(chain, "d271.pck")));
        }
    }

    [Fact]
    public void Register_PageChecksAndThePortalsAnswersReachTheMessage()
    {
        using (var p = new Portal())
        {
            H.Json(p.F("version.json"), new { pv = 2, latest = 270 });
            H.Env("LEGEND_LAUNCHER_ROOT", tmp, "LEGEND_PORTAL", p.Url, "LEGEND_NOPATCH", "1");
            var f = Open();
            Assert.True(H.Ready(f));
            var pg = H.Page(f, "reg");
            Func<string, string, string, string> submit = delegate (string u, string p1, string p2)
            {
                ((TextBox)H.G(pg, "u")).Text = u; ((TextBox)H.G(pg, "p1")).Text = p1; ((TextBox)H.G(pg, "p2")).Text = p2;
                H.Call(pg, "Submit");
                var go = (Control)H.G(pg, "go");
                H.Pump(() => go.Enabled, 20000);
                return ((Label)H.G(pg, "msg")).Text;
            };
            Assert.Equal("ไอดีต้องเป็น a-z 0-9 _ ยาว 4–16 ตัว", submit("ab!", "secret1", "secret1"));
            Assert.Equal("ไอดีต้องเป็น a-z 0-9 _ ยาว 4–16 ตัว", submit("abcdefghijklmnopq", "secret1", "secret1"));
            Assert.Equal("รหัสผ่านต้องยาวอย่างน้อย 6 ตัว", submit("hero_1", "12345", "12345"));
            Assert.Equal("รหัสผ่านสองช่องไม่ตรงกัน", submit("hero_1", "secret1", "secret2"));
            Assert.Equal("สมัครสำเร็จ! ไอดี hero_1 · กดเริ่มเกมแล้วล็อกอินได้เลย", submit(" Hero_1 ", "secret1", "secret1"));
            Assert.Equal("ไอดีนี้มีผู้ใช้แล้ว ลองใช้ไอดีอื่น", submit("hero_1", "secret1", "secret1"));
            H.S(f, "latest", 269);                                             // the portal's version.json says 270
            Assert.Equal("ต้องอัปเดตเกมก่อน กดอัปเดตเกมแล้วลองใหม่", submit("hero_2", "secret1", "secret1"));
        }
    }

    [Fact]
    public void Settings_LoadSaveAndResetToDefaults()
    {
        string set = Path.Combine(tmp, "settings.json"), ini = Path.Combine(tmp, "launcher.ini");
        H.Json(set, new { fullscreen = false, res = 0.7, vol_m = 0.3, mute = true, shadow = true, shd_off1 = 1, lang = "th" });
        File.WriteAllText(ini, "dx11=1");
        H.Env("LEGEND_LAUNCHER_ROOT", tmp);
        var f = Open();
        H.S(f, "iniPath", ini);
        f.GetType().GetMethod("Nav").Invoke(f, new object[] { "set" });
        var pg = H.Page(f, "set");
        Func<string, CheckBox> cb = k => (CheckBox)H.G(pg, k);
        Assert.False(cb("fs").Checked); Assert.True(cb("mute").Checked); Assert.True(cb("shadow").Checked); Assert.True(cb("dx11").Checked);
        Assert.Equal(2, ((ComboBox)H.G(pg, "res")).SelectedIndex);
        Assert.Equal(30, ((TrackBar)H.G(pg, "vol")).Value);

        cb("fps").Checked = true; cb("dx11").Checked = false;
        H.Call(pg, "Save");
        var j = (Dictionary<string, object>)H.J.DeserializeObject(File.ReadAllText(set));
        Assert.Equal(true, j["fps"]); Assert.Equal("th", j["lang"]); Assert.Equal(false, j["fullscreen"]);
        Assert.Equal("dx11=0", File.ReadAllText(ini));

        cb("dx11").Checked = true;
        pg.Controls.OfType<Button>().First(b => b.Text == "คืนค่าเริ่มต้น").PerformClick();
        H.Call(pg, "Save");
        j = (Dictionary<string, object>)H.J.DeserializeObject(File.ReadAllText(set));
        Assert.Equal(true, j["fullscreen"]); Assert.Equal(false, j["fps"]); Assert.Equal(false, j["mute"]); Assert.Equal(0.8, Convert.ToDouble(j["vol_m"])); Assert.Equal(1.0, Convert.ToDouble(j["res"]));
        Assert.Equal("dx11=0", File.ReadAllText(ini));
    }

    [Fact]
    public void Game_StartsWithItsArguments_ShowsProgress_ClosesOnDone_AndSaysWhenItEndsEarlyOrIsMissing()
    {
        string game = Path.Combine(tmp, "LegendChibi.exe"), ini = Path.Combine(tmp, "launcher.ini"), args = Path.Combine(tmp, "LegendChibi.args");
        File.Copy(Path.Combine(H.Bin, "LegendChibi.exe"), game);
        File.WriteAllText(ini, "dx11=1");
        H.Env("LEGEND_LAUNCHER_ROOT", tmp, "LEGEND_NOPATCH", "1", "LEGEND_GAME_EXE", game, "LEGEND_GAME_ARGS", "--server th1");
        Func<Form> start = delegate
        {
            var f = Open(); H.S(f, "iniPath", ini);
            Assert.True(H.Ready(f));
            return f;
        };
        var a = start(); H.Call(a, "Launch"); var seen = new HashSet<string>();
        Assert.True(H.Pump(() => { if (!a.IsDisposed) seen.Add(H.G<string>(a, "stText")); return a.IsDisposed; }, 20000));
        Assert.Contains("loading", seen); Assert.Contains("entering", seen);
        Assert.Equal("--rendering-driver opengl3_angle --server th1\n", File.ReadAllText(args));

        Environment.SetEnvironmentVariable("CHIBI_EXIT_EARLY", "1");
        var b = start(); H.Call(b, "Launch");
        Assert.True(H.Pump(() => H.G<string>(b, "stText") == "เกมปิดไปก่อนพร้อมเล่น · กดเริ่มเกมอีกครั้ง", 20000));
        Assert.False(b.IsDisposed);

        Environment.SetEnvironmentVariable("LEGEND_GAME_EXE", Path.Combine(tmp, "none.exe"));
        var c = start(); // Launch shows a message box; read it and close it
        string said = null;
        var t = new Timer { Interval = 50 };
        t.Tick += delegate { foreach (Form m in Application.OpenForms.Cast<Form>().ToList()) if (m.GetType().Name == "MessageBoxForm" && m.Text == "Legend Online") { said = (string)H.G(m, "msgbox_text"); m.Close(); } };
        t.Start();
        H.Call(c, "Launch");
        t.Stop();
        Assert.Equal("ไม่พบไฟล์เกม LegendChibi.exe\nกรุณาติดตั้งเกมใหม่", said);
    }

    [Fact]
    public void Window_MinimiseClose_AndTheWebsiteItemKeepsThePage()
    {
        H.Env("LEGEND_LAUNCHER_ROOT", tmp);
        var f = Open();
        Action<System.Drawing.Point> click = pt =>
        {
            var e = new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
            H.Call(f, "OnMouseMove", e); H.Call(f, "OnMouseDown", e);
        };
        click(new System.Drawing.Point(1040, 20));
        // the form asks X to iconify it; with no window manager under Xvfb nothing does, so read the state Mono's Form keeps
        Assert.Equal(FormWindowState.Minimized, H.G(f, "window_state"));
        // the website item hands LEGEND_PORTAL + "/" to the system browser (Process.Start); Debian's Mono finds no
        // browser to start, so here it only shows that the item opens no page of its own and does not fail
        var nav = (Dictionary<string, System.Drawing.Rectangle>)H.G(f, "navR");
        click(new System.Drawing.Point(nav["site"].X + 5, nav["site"].Y + 5));
        Assert.Equal("home", H.G(f, "cur"));
        click(new System.Drawing.Point(1080, 20));
        Assert.True(f.IsDisposed);
    }
}
