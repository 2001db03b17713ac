/*
 * Draws a borderless launcher window by hand: the chrome, drifting sparks, nav tabs, status bar
 * and start button are all painted, and page controls are hosted inside PAGE. A background worker
 * started after the form is shown does four things in turn: it may replace the launcher with a
 * newer build, refreshes the news, brings a local patch chain up to the server's latest build, and
 * then enables the start button through Ready. Worker threads touch the UI only through St, Ready
 * and Fail, which queue their work with BeginInvoke. Launch starts the game, and Watch then polls
 * the game's processes and a shared progress file until the game reports done, stops, or a timeout
 * passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

internal class LForm : Form
{
    /// <summary>
    /// Fixed client size; the background bitmap, spark spawn area and every hard-coded rectangle
    /// below assume exactly these dimensions.
    /// </summary>
    public const int WW = 1120, WH = 640;
    /// <summary>
    /// Area where the page controls sit; on pages other than home, painting and spark drawing avoid
    /// this rectangle so the control on top is not redrawn every frame.
    /// </summary>
    public static readonly Rectangle PAGE = new Rectangle(36, 96, 740, 404);

    Image banner;
    Bitmap bg;
    readonly Dictionary<string, Control> pages = new Dictionary<string, Control>();
    /// <summary>
    /// Key of the visible page; "home" has no control in pages and is painted directly by
    /// PaintHome.
    /// </summary>
    string cur = "home";
    /// <summary>
    /// root holds settings and patches, dir holds base patch_N.pck files, cdir holds the chain
    /// files and chain.json; iniPath sits beside the executable instead.
    /// </summary>
    public string root, dir, cdir, iniPath, setPath;
    public int latest;
    /// <summary>
    /// ready is set by the worker thread once preparation ends, and launching is set while a game
    /// start is being watched; the start button is enabled only when ready is true and launching is
    /// false.
    /// </summary>
    bool ready, launching;
    string stText = "กำลังตรวจสอบอัปเดต...", startText = "เริ่มเกม";
    /// <summary>
    /// Progress fraction 0..1 for the status bar; any negative value switches the bar to the
    /// sliding indeterminate block.
    /// </summary>
    double stPct = -1;
    float tAnim;
    /// <summary>
    /// Key of the element under the mouse: a nav key, "start", "min", "close", "news0"/"news1", or
    /// empty.
    /// </summary>
    string hot = "";
    /// <summary>
    /// Each spark is six floats: x, y, vertical step, horizontal step, remaining life, and size
    /// (which also seeds its flicker phase).
    /// </summary>
    readonly List<float[]> sparks = new List<float[]>();
    readonly Random rnd = new Random();

    /// <summary>
    /// Pairs of page key and tab caption; "site" opens the portal in a browser instead of showing a
    /// page.
    /// </summary>
    static readonly string[][] NAV = { new[] { "home", "หน้าหลัก" }, new[] { "news", "ข่าวสาร" }, new[] { "reg", "สมัครไอดี" }, new[] { "guide", "วิธีเล่น" }, new[] { "set", "ตั้งค่า" }, new[] { "site", "เว็บไซต์" } };
    readonly Dictionary<string, Rectangle> navR = new Dictionary<string, Rectangle>();

    static readonly Rectangle START = new Rectangle(834, 536, 246, 72), BMIN = new Rectangle(1036, 14, 30, 26), BCLOSE = new Rectangle(1072, 14, 30, 26);
    /// <summary>
    /// Each news item is {label, title, body}; these two built-in items stay unless the launcher
    /// JSON provides at least one titled item.
    /// </summary>
    public List<string[]> news = new List<string[]> {
        new[] { "", "ยินดีต้อนรับสู่ Legend Online", "MMORPG ตัวละครชิบิ 3D เล่นฟรี · ไอดีเดียวเล่นได้ทั้ง PC และเว็บ · อัปเดตอัตโนมัติก่อนเข้าเกม" },
        new[] { "", "บอสโลก ยักษ์ธารน้ำแข็ง", "เกิดทุกวัน 12:30 · 19:00 · 21:30 · จัดอันดับดาเมจทั้งเซิร์ฟ" },
    };
    NewsPage newsPage;
    string gameExe, progFile;
    /// <summary>
    /// Launch time moved back two seconds; GameProcs counts only game processes started at or after
    /// this, so older instances are ignored.
    /// </summary>
    DateTime t0;

    [DllImport("user32.dll")] static extern bool ReleaseCapture();
    /// <summary>
    /// Used by OnMouseDown to hand a drag in the top band to Windows, because the form has no title
    /// bar.
    /// </summary>
    [DllImport("user32.dll")] static extern IntPtr SendMessage(IntPtr h, int m, IntPtr w, IntPtr l);

    public LForm()
    {
        Text = "Legend Online";
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(WW, WH);
        BackColor = T.BG;
        DoubleBuffered = true;
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
        try { banner = Image.FromStream(typeof(LForm).Assembly.GetManifestResourceStream("banner.jpg")); } catch { }
        // LEGEND_LAUNCHER_ROOT overrides the data folder; otherwise a fixed folder under roaming
        // application data is used.
        root = Environment.GetEnvironmentVariable("LEGEND_LAUNCHER_ROOT")
               ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LegendChibi2");
        dir = Path.Combine(root, "patches"); cdir = Path.Combine(dir, "chain");
        setPath = Path.Combine(root, "settings.json");
        iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launcher.ini");
        // The banner must already be loaded here, because BuildBg bakes it into the static
        // background once.
        BuildBg();
        using (var g = CreateGraphics())
        {
            int x = 300;
            // Tabs are laid out left to right from x=300, each as wide as its bold caption plus 26
            // px, with 6 px gaps; the rectangles drive both painting and hit-testing.
            foreach (string[] n in NAV) { int w = (int)g.MeasureString(n[1], T.F(11.5f, FontStyle.Bold)).Width + 26; navR[n[0]] = new Rectangle(x, 22, w, 40); x += w + 6; }
        }
        newsPage = new NewsPage(this);
        pages["news"] = newsPage; pages["reg"] = new RegPage(this); pages["guide"] = new GuidePage(); pages["set"] = new SetPage(this);
        // All page controls share the PAGE bounds and start hidden; Nav shows at most one at a
        // time.
        foreach (Control c in pages.Values) { c.Bounds = PAGE; c.Visible = false; Controls.Add(c); }
        // The 70 initial sparks get a random height so the screen starts full rather than with
        // every spark rising from below the bottom edge.
        for (int i = 0; i < 70; i++) { var s = NewSpark(); s[1] = (float)(rnd.NextDouble() * WH); sparks.Add(s); }
        // About 30 frames per second; each tick advances the sparks and requests a repaint.
        var t = new System.Windows.Forms.Timer { Interval = 33 }; t.Tick += delegate { Tick(); }; t.Start();
        // LEGEND_PAGE can open a hosted page at start; unknown or missing keys fall back to home.
        Nav(pages.ContainsKey(Environment.GetEnvironmentVariable("LEGEND_PAGE") ?? "") ? Environment.GetEnvironmentVariable("LEGEND_PAGE") : "home");
        // The worker starts only after the form is shown, so the window handle exists and the
        // worker's BeginInvoke updates are not dropped.
        Shown += delegate { new Thread(Work) { IsBackground = true }.Start(); };
    }

    /// <summary>
    /// New sparks spawn 10 px below the bottom at a random x, rise 0.4 to 1.7 px per tick, drift up
    /// to ±0.25 px sideways, start with full life, and are 1.2 to 3.8 px in size.
    /// </summary>
    float[] NewSpark() { return new float[] { (float)(rnd.NextDouble() * WW), WH + 10f, -(float)(0.4 + rnd.NextDouble() * 1.3), (float)(rnd.NextDouble() - 0.5) * 0.5f, 1, (float)(1.2 + rnd.NextDouble() * 2.6) }; }
    void Tick()
    {
        tAnim += 0.033f;
        foreach (float[] s in sparks)
        {
            // Life drops 0.0025 per tick, so a spark that never leaves the top lasts 400 ticks,
            // about 13 s at the 33 ms interval.
            s[1] += s[2]; s[0] += s[3] + (float)Math.Sin(tAnim * 1.3 + s[5] * 3) * 0.25f; s[4] -= 0.0025f;
            // A spent spark is refilled in place with fresh values, so the list keeps its 70
            // entries and the arrays are reused.
            if (s[1] < -10 || s[4] <= 0) { var n = NewSpark(); Array.Copy(n, s, 6); }
        }
        // ลอย/กระพริบตลอด = อัปเดตเฉพาะบริเวณที่เปลี่ยนจริง · หน้าใต้ PAGE ลอยไม่ทับหน้าแนะนำ/สมัคร/ข้อมูล
        if (cur == "home") Invalidate(false);
        else
        {
            // These four strips together cover everything except PAGE: the top band, the bottom
            // band, and the right and left sides beside the page.
            Invalidate(new Rectangle(0, 0, WW, PAGE.Top), false);
            Invalidate(new Rectangle(0, PAGE.Bottom, WW, WH - PAGE.Bottom), false);
            Invalidate(new Rectangle(PAGE.Right, PAGE.Top, WW - PAGE.Right, PAGE.Height), false);
            Invalidate(new Rectangle(0, PAGE.Top, PAGE.Left, PAGE.Height), false);
        }
    }

    void BuildBg()
    {
        // Static layers (banner, gradients, vignette, footer band, frame, corner diamonds) are
        // drawn once here; OnPaintBackground just blits this bitmap.
        bg = new Bitmap(WW, WH);
        using (Graphics g = Graphics.FromImage(bg))
        {
            g.SmoothingMode = SmoothingMode.AntiAlias; g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.Clear(T.BG);
            if (banner != null)
            {
                // Uses a cover fit with 4% overscan, e.g. a 1000×500 banner scales by max(1.12,
                // 1.28)×1.04 ≈ 1.331 to about 1331×665.
                float sc = Math.Max(WW / (float)banner.Width, WH / (float)banner.Height) * 1.04f;
                int dw = (int)(banner.Width * sc), dh = (int)(banner.Height * sc);
                var ia = new ImageAttributes();
                // The colour matrix brightens the banner, scaling red by 1.55 and green and blue
                // by 1.5 and adding small offsets to each.
                ia.SetColorMatrix(new ColorMatrix(new float[][] { new float[]{1.55f,0,0,0,0}, new float[]{0,1.5f,0,0,0}, new float[]{0,0,1.5f,0,0}, new float[]{0,0,0,1,0}, new float[]{0.02f,0.01f,0.01f,0,1}}));
                // Right-aligned with a 20 px overhang past the right edge and centred vertically,
                // so any crop falls on the left side, under the dark gradient.
                g.DrawImage(banner, new Rectangle(WW - dw + 20, (WH - dh) / 2, dw, dh), 0, 0, banner.Width, banner.Height, GraphicsUnit.Pixel, ia);
            }
            // Darkening gradients: across the top behind the nav, from y=300 down behind the
            // footer, and from the left behind the text column.
            using (var lg = new LinearGradientBrush(new Rectangle(0, 0, WW, 130), Color.FromArgb(235, 6, 6, 12), Color.FromArgb(0, 6, 6, 12), 90)) g.FillRectangle(lg, 0, 0, WW, 130);
            using (var lg = new LinearGradientBrush(new Rectangle(0, 300, WW, 340), Color.FromArgb(0, 6, 6, 12), Color.FromArgb(250, 6, 6, 12), 90)) g.FillRectangle(lg, 0, 300, WW, 340);
            using (var lg = new LinearGradientBrush(new Rectangle(0, 0, WH, WH), Color.FromArgb(170, 6, 6, 12), Color.FromArgb(0, 6, 6, 12), 0f)) g.FillRectangle(lg, 0, 0, 600, WH);
            using (var path = new GraphicsPath())
            {
                // The ellipse extends well past all four edges, so the radial gradient darkens
                // only toward the corners.
                path.AddEllipse(-280, -224, WW + 560, WH + 448);
                using (var pg = new PathGradientBrush(path) { CenterColor = Color.FromArgb(0, 0, 0, 0), SurroundColors = new[] { Color.FromArgb(120, 0, 0, 0) } })
                    g.FillRectangle(pg, 0, 0, WW, WH);
            }
            // Footer band of the last 128 px, holding the status text, progress bar and start
            // button.
            using (var b = new SolidBrush(Color.FromArgb(150, 4, 4, 8))) g.FillRectangle(b, 0, WH - 128, WW, 128);
            using (var p = new Pen(Color.FromArgb(150, T.GOLD), 1)) g.DrawLine(p, 0, WH - 128, WW, WH - 128);
            using (var lg = new LinearGradientBrush(new Rectangle(0, WH - 128, WW, 2), Color.FromArgb(0, T.GOLD2), Color.FromArgb(220, T.GOLD2), 0f))
            { var bl = new Blend(); bl.Factors = new[] { 0f, 1f, 0f }; bl.Positions = new[] { 0f, 0.5f, 1f }; lg.Blend = bl; g.FillRectangle(lg, 0, WH - 129, WW, 2); }
            using (var p = new Pen(Color.FromArgb(200, 201, 160, 80), 2)) g.DrawRectangle(p, 1, 1, WW - 3, WH - 3);
            using (var p = new Pen(Color.FromArgb(90, 247, 227, 166), 1)) g.DrawRectangle(p, 6, 6, WW - 13, WH - 13);
            Point[] cs = { new Point(6, 6), new Point(WW - 7, 6), new Point(6, WH - 7), new Point(WW - 7, WH - 7) };
            foreach (Point c in cs) Diamond(g, c, 7);
        }
    }
    static void Diamond(Graphics g, Point c, int r)
    {
        // Diamond vertices at top, right, bottom and left, each r pixels from the centre.
        Point[] pts = { new Point(c.X, c.Y - r), new Point(c.X + r, c.Y), new Point(c.X, c.Y + r), new Point(c.X - r, c.Y) };
        using (var lg = new LinearGradientBrush(new Rectangle(c.X - r, c.Y - r, r * 2, r * 2), T.GOLD2, Color.FromArgb(160, 110, 40), 45)) g.FillPolygon(lg, pts);
        using (var p = new Pen(Color.FromArgb(40, 25, 5))) g.DrawPolygon(p, pts);
    }
    /// <summary>
    /// Read-only access to the pre-rendered background bitmap.
    /// </summary>
    public Bitmap Bg { get { return bg; } }

    /// <summary>
    /// Replaces the default background erase with one blit of the cached bitmap, which avoids
    /// flicker with double buffering.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e) { e.Graphics.DrawImageUnscaled(bg, 0, 0); }

    static void Glow(Graphics g, string s, Font f, Brush fill, float x, float y, Color glow, int rad)
    {
        // Draws the string once for every integer offset inside a disc of radius rad; rad=3 gives
        // 29 draws, so the glow cost grows with the square of rad.
        using (var b = new SolidBrush(glow))
            for (int i = -rad; i <= rad; i++)
                for (int j = -rad; j <= rad; j++)
                    if (i * i + j * j <= rad * rad) g.DrawString(s, f, b, x + i, y + j);
        // The fill pass comes last so the crisp text sits over the glow.
        g.DrawString(s, f, fill, x, y);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias; g.TextRenderingHint = TextRenderingHint.AntiAlias;
        foreach (float[] s in sparks)
        {
            // Brightness is life clamped to 0..1, times a flicker between 0.1 and 1 that is out of
            // phase per spark because of its size.
            float f = Math.Max(0, Math.Min(1, s[4])) * (0.55f + 0.45f * (float)Math.Sin(tAnim * 4 + s[5] * 7));
            // Sparks are only hidden over PAGE on non-home pages, matching the strips Tick
            // invalidates.
            if (cur != "home" && PAGE.Contains((int)s[0], (int)s[1])) continue;    // หลบหลัง PAGE
            using (var b = new SolidBrush(Color.FromArgb((int)(60 * f), 255, 140, 40))) g.FillEllipse(b, s[0] - s[5] * 2, s[1] - s[5] * 2, s[5] * 4, s[5] * 4);
            using (var b = new SolidBrush(Color.FromArgb((int)(230 * f), 255, 210, 120))) g.FillEllipse(b, s[0] - s[5] * .5f, s[1] - s[5] * .5f, s[5], s[5]);
        }
        using (var f = new Font("Georgia", 23, FontStyle.Bold))
        using (var lg = new LinearGradientBrush(new Rectangle(28, 22, 260, 40), Color.FromArgb(255, 245, 205), Color.FromArgb(214, 160, 60), 90))
        {
            Glow(g, "LEGEND", f, lg, 30, 18, Color.FromArgb(28, 255, 170, 60), 3);
            using (var of = new Font("Georgia", 11, FontStyle.Bold)) using (var ob = new SolidBrush(T.GOLD)) Glow(g, "ONLINE", of, ob, 34, 56, Color.FromArgb(30, 255, 170, 60), 2);
        }
        using (var p = new Pen(Color.FromArgb(160, T.GOLD), 1)) g.DrawLine(p, 104, 64, 220, 64);
        Diamond(g, new Point(225, 64), 4);
        foreach (string[] n in NAV)
        {
            // on marks the current page and h the hovered tab; the current tab gets the underline
            // and glow, and hovering only whitens an inactive caption.
            Rectangle r = navR[n[0]]; bool on = cur == n[0], h = hot == n[0];
            var f = T.F(11.5f, FontStyle.Bold); SizeF sz = g.MeasureString(n[1], f);
            // Captions are centred horizontally in their tab and sit 8 px below its top.
            float tx = r.X + (r.Width - sz.Width) / 2, ty = r.Y + 8;
            if (on)
            {
                using (var lg = new LinearGradientBrush(new Rectangle(r.X, r.Bottom - 4, r.Width, 3), Color.FromArgb(0, T.GOLD2), T.GOLD2, 0f))
                { var bl = new Blend(); bl.Factors = new[] { 0f, 1f, 0f }; bl.Positions = new[] { 0f, 0.5f, 1f }; lg.Blend = bl; g.FillRectangle(lg, r.X, r.Bottom - 4, r.Width, 3); }
                using (var b = new SolidBrush(T.GOLD2)) Glow(g, n[1], f, b, tx, ty, Color.FromArgb(26, 255, 190, 80), 3);
            }
            else using (var b = new SolidBrush(h ? Color.White : Color.FromArgb(200, 210, 215, 228))) g.DrawString(n[1], f, b, tx, ty);
            // The font is disposed by hand because it is created for each tab and used across both
            // branches.
            f.Dispose();
        }
        WinBtn(g, BMIN, "min"); WinBtn(g, BCLOSE, "close");
        if (cur == "home") PaintHome(g);

        // The progress bar runs from x=40 to 80 px short of START, so bw is 754 px.
        int bx = 40, by = WH - 52, bw = START.X - 80, bh = 10;
        using (var f = T.F(11, FontStyle.Bold)) g.DrawString(stText, f, Brushes.White, bx, WH - 92);
        // The percentage is right-aligned to the bar's end and drawn only for a known fraction.
        if (stPct >= 0) { string pct = ((int)Math.Round(stPct * 100)) + "%"; using (var f = T.F(12, FontStyle.Bold)) using (var b = new SolidBrush(T.GOLD2)) { SizeF sz = g.MeasureString(pct, f); g.DrawString(pct, f, b, bx + bw - sz.Width, WH - 93); } }
        using (var b = new SolidBrush(Color.FromArgb(200, 8, 8, 14))) g.FillRectangle(b, bx, by, bw, bh);
        using (var p = new Pen(Color.FromArgb(150, 160, 120, 50))) g.DrawRectangle(p, bx, by, bw, bh);
        // Fill width for a known fraction: stPct 0.5 gives (754-2)×0.5 = 376 px.
        int fx = bx + 1, fw = (int)((bw - 2) * Math.Max(0, stPct));
        // Indeterminate mode: a block a fifth of the bar wide (150 px) slides back and forth along
        // a sine of the animation time.
        if (stPct < 0) { fw = bw / 5; fx = bx + 1 + (int)((bw - 2 - fw) * (0.5 + 0.5 * Math.Sin(tAnim * 2.2))); }
        // Very thin fills are skipped so the glow dot is not drawn at the empty start of the bar.
        if (fw > 2)
        {
            using (var lg = new LinearGradientBrush(new Rectangle(fx, by + 1, fw, 8), Color.FromArgb(255, 236, 170), Color.FromArgb(205, 130, 30), 90)) g.FillRectangle(lg, fx, by + 1, fw, 8);
            // A soft halo and a bright dot mark the leading edge of the fill.
            using (var b = new SolidBrush(Color.FromArgb(70, 255, 200, 90))) g.FillEllipse(b, fx + fw - 14, by - 9, 28, 28);
            using (var b = new SolidBrush(Color.FromArgb(220, 255, 245, 210))) g.FillEllipse(b, fx + fw - 4, by + 1, 8, 8);
        }
        using (var f = T.F(8.5f)) using (var b = new SolidBrush(Color.FromArgb(140, 160, 168, 186))) g.DrawString("อัปเดตและเตรียมเกมให้ครบในหน้านี้ เข้าเกมแล้วเล่นได้ทันที · ตัวเปิดเกม v" + typeof(P).Assembly.GetName().Version.ToString(2), f, b, bx, WH - 34);
        PaintStart(g);
    }

    void WinBtn(Graphics g, Rectangle r, string k)
    {
        bool h = hot == k;
        using (var p = new Pen(h ? T.GOLD2 : Color.FromArgb(170, T.GOLD), 1.4f))
        {
            // Hover tint is reddish for close and golden for minimize.
            if (h) using (var b = new SolidBrush(Color.FromArgb(k == "close" ? 120 : 50, k == "close" ? 180 : 230, k == "close" ? 40 : 190, 40))) g.FillRectangle(b, r);
            g.DrawRectangle(p, r);
            int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            if (k == "min") g.DrawLine(p, cx - 6, cy + 3, cx + 6, cy + 3);
            else { g.DrawLine(p, cx - 5, cy - 5, cx + 5, cy + 5); g.DrawLine(p, cx + 5, cy - 5, cx - 5, cy + 5); }
        }
    }

    void PaintStart(Graphics g)
    {
        Rectangle r = START;
        // en matches the Launch guard, so a button that looks disabled also ignores clicks.
        bool en = ready && !launching, h = en && hot == "start";
        // When enabled, pulse cycles 0..1 and drives the outer halo; disabled buttons get no halo.
        float pulse = en ? 0.5f + 0.5f * (float)Math.Sin(tAnim * 2.4) : 0;
        // Four halo rings go outward from the button, each 4 px larger; the innermost ring has the
        // highest alpha.
        if (en) for (int i = 4; i >= 1; i--)
                using (var path = T.Round(new Rectangle(r.X - i * 4, r.Y - i * 4, r.Width + i * 8, r.Height + i * 8), 18 + i * 4))
                    using (var b = new SolidBrush(Color.FromArgb((int)((10 + 14 * pulse) * (5 - i) / 2), 255, 170, 50))) g.FillPath(b, path);
        using (var path = T.Round(r, 16))
        {
            Color c1 = en ? (h ? Color.FromArgb(255, 240, 180) : Color.FromArgb(255, 226, 150)) : Color.FromArgb(80, 80, 92);
            Color c2 = en ? Color.FromArgb(196, 128, 32) : Color.FromArgb(50, 50, 60);
            using (var lg = new LinearGradientBrush(r, c1, c2, 90)) g.FillPath(lg, path);
            if (en)
            {
                // The shine band moves at 140 px/s and wraps every r.Width + 260 = 506 px,
                // starting 80 px left of the button so it enters and leaves fully.
                float sw = r.X - 80 + (tAnim * 140) % (r.Width + 260);
                // The current clip is saved and the button outline is clipped to, so the sweep
                // stays inside the rounded shape; the clip is then restored for the drawing that
                // follows.
                Region clip = g.Clip; g.SetClip(path);
                using (var lg = new LinearGradientBrush(new RectangleF(sw, r.Y, 80, r.Height), Color.FromArgb(0, 255, 255, 255), Color.FromArgb(150, 255, 255, 240), 0f))
                { var bl = new Blend(); bl.Factors = new[] { 0f, 1f, 0f }; bl.Positions = new[] { 0f, 0.5f, 1f }; lg.Blend = bl; g.FillRectangle(lg, sw, r.Y, 80, r.Height); }
                g.Clip = clip;
            }
            using (var p = new Pen(en ? Color.FromArgb(255, 252, 230) : Color.FromArgb(110, 110, 120), 2)) g.DrawPath(p, path);
        }
        using (var path = T.Round(new Rectangle(r.X + 5, r.Y + 5, r.Width - 10, r.Height - 10), 12))
            using (var p = new Pen(en ? Color.FromArgb(120, 120, 70, 10) : Color.FromArgb(60, 0, 0, 0))) g.DrawPath(p, path);
        Diamond(g, new Point(r.X, r.Y + r.Height / 2), 7); Diamond(g, new Point(r.Right, r.Y + r.Height / 2), 7);
        using (var f = T.F(20, FontStyle.Bold))
        {
            // startText changes between "start" and "opening" in Launch and Fail, so it is
            // measured each frame to stay centred.
            SizeF sz = g.MeasureString(startText, f); float tx = r.X + (r.Width - sz.Width) / 2, ty = r.Y + (r.Height - sz.Height) / 2;
            if (en) using (var b = new SolidBrush(Color.FromArgb(120, 255, 250, 220))) g.DrawString(startText, f, b, tx, ty + 1);
            using (var b = new SolidBrush(en ? Color.FromArgb(48, 26, 2) : Color.FromArgb(170, 170, 180))) g.DrawString(startText, f, b, tx, ty);
        }
    }

    void PaintHome(Graphics g)
    {
        using (var f = T.F(36, FontStyle.Bold))
        using (var lg = new LinearGradientBrush(new Rectangle(36, 250, 600, 60), Color.FromArgb(255, 248, 215), Color.FromArgb(222, 168, 70), 90))
            Glow(g, "ศึกบอสโลกเริ่มแล้ว", f, lg, 36, 240, Color.FromArgb(22, 255, 120, 30), 4);
        using (var f = T.F(12)) using (var b = new SolidBrush(Color.FromArgb(235, 238, 244))) g.DrawString("MMORPG ตัวละครชิบิ 3D · เล่นฟรี · ไอดีเดียวเล่นได้ทั้ง PC และเว็บ", f, b, 40, 302);
        // At most the first two news items are shown as cards; their rectangles must match the
        // hover test in OnMouseMove.
        for (int i = 0; i < Math.Min(2, news.Count); i++)
        {
            Rectangle r = new Rectangle(40 + i * 362, 340, 350, 128);
            using (var path = T.Round(r, 12))
            {
                using (var b = new SolidBrush(Color.FromArgb(170, 10, 10, 18))) g.FillPath(b, path);
                // The border brightens when the card is the hot element ("news0" or "news1").
                using (var p = new Pen(Color.FromArgb(hot == "news" + i ? 230 : 110, T.GOLD), 1)) g.DrawPath(p, path);
            }
            using (var b = new SolidBrush(T.GOLD)) g.FillRectangle(b, r.X + 16, r.Y + 18, 3, 18);
            string[] n = news[i];
            // The label line shows only the news tag when n[0] is empty; otherwise it appends
            // n[0].
            using (var f = T.F(8.5f)) using (var b = new SolidBrush(Color.FromArgb(200, T.GOLD))) g.DrawString((n[0] != "" ? "ข่าว · " + n[0] : "ข่าว"), f, b, r.X + 26, r.Y + 12);
            using (var f = T.F(11.5f, FontStyle.Bold)) using (var b = new SolidBrush(T.GOLD2)) using (var sf = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap }) g.DrawString(n[1], f, b, new RectangleF(r.X + 26, r.Y + 28, r.Width - 40, 24), sf);
            // Line breaks in the body become separators so the text wraps inside the 60 px box and
            // is cut at a word with an ellipsis.
            using (var f = T.F(9.5f)) using (var b = new SolidBrush(Color.FromArgb(215, 222, 232))) using (var sf = new StringFormat { Trimming = StringTrimming.EllipsisWord }) g.DrawString(n[2].Replace("\n", " · "), f, b, new RectangleF(r.X + 18, r.Y + 58, r.Width - 34, 60), sf);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        string h = "";
        // Later checks win when areas overlap: start and the window buttons override a tab, and
        // news cards are hit-tested only on home.
        foreach (var kv in navR) if (kv.Value.Contains(e.Location)) h = kv.Key;
        if (START.Contains(e.Location)) h = "start"; if (BMIN.Contains(e.Location)) h = "min"; if (BCLOSE.Contains(e.Location)) h = "close";
        if (cur == "home") for (int i = 0; i < 2; i++) if (new Rectangle(40 + i * 362, 340, 350, 128).Contains(e.Location)) h = "news" + i;
        // Cursor and repaint update only when the hot element changes; the start button shows the
        // hand cursor only when clicking it would launch.
        if (h != hot) { hot = h; Cursor = h != "" && !(h == "start" && (!ready || launching)) ? Cursors.Hand : Cursors.Default; Invalidate(false); }
        base.OnMouseMove(e);
    }
    /// <summary>
    /// Leaving the window clears the hover so no tab or button stays highlighted.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e) { hot = ""; Invalidate(false); base.OnMouseLeave(e); }
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // Only the left button acts; any other button has been passed to the base handler already.
        if (e.Button != MouseButtons.Left) return;
        if (hot == "close") { Close(); return; }
        if (hot == "min") { WindowState = FormWindowState.Minimized; return; }
        if (hot == "start") { Launch(); return; }
        // Clicking either home news card opens the news page.
        if (hot.StartsWith("news")) { Nav("news"); return; }
        foreach (var kv in navR) if (kv.Value.Contains(e.Location)) { Nav(kv.Key); return; }
        // A press in the top 90 px that hit no control is sent to Windows as a caption-area
        // button-down (WM_NCLBUTTONDOWN with HTCAPTION), so the borderless window can be dragged.
        if (e.Y < 90) { ReleaseCapture(); SendMessage(Handle, 0xA1, (IntPtr)2, IntPtr.Zero); }
    }
    /// <summary>
    /// Adds the same fixed flag to the base class style and window style each time the handle is
    /// created.
    /// </summary>
    protected override CreateParams CreateParams { get { var cp = base.CreateParams; cp.ClassStyle |= 0x00020000; cp.Style |= 0x00020000; return cp; } }

    public void Nav(string k)
    {
        // "site" opens the portal root and leaves the current page as it was.
        if (k == "site") { Open(Portal + "/"); return; }
        cur = k;
        foreach (var kv in pages) kv.Value.Visible = kv.Key == k;
        // The settings page reloads its values each time it is shown, so it reflects the ini file
        // as it is now.
        if (pages.ContainsKey(k) && pages[k] is SetPage) ((SetPage)pages[k]).LoadSettings();
        Invalidate();
    }
    /// <summary>
    /// Launch failures from the shell are ignored.
    /// </summary>
    public static void Open(string u) { try { Process.Start(u); } catch { } }
    /// <summary>
    /// LEGEND_PORTAL overrides the base URL used for the site link, version JSON and fallback
    /// downloads.
    /// </summary>
    public static string Portal { get { return Environment.GetEnvironmentVariable("LEGEND_PORTAL") ?? "https://game-portal.example"; } }

    // ---------- ตั้งค่า ----------
    public string ReadIni() { try { return File.Exists(iniPath) ? File.ReadAllText(iniPath) : ""; } catch { return ""; } }
    /// <summary>
    /// The ini holds one setting line; read and write errors are ignored, so a missing or locked
    /// file means DX11 is off.
    /// </summary>
    public void WriteIni(bool dx11) { try { File.WriteAllText(iniPath, "dx11=" + (dx11 ? "1" : "0")); } catch { } }

    // ---------- แถบสถานะ & ปุ่มเล่น ----------
    void UI(Action a) { try { if (IsHandleCreated) BeginInvoke(a); } catch { } }
    /// <summary>
    /// Safe to call from any thread: the state change and repaint run later on the UI thread.
    /// </summary>
    void St(string s, double p) { UI(delegate { stText = s; stPct = p; Invalidate(false); }); }
    /// <summary>
    /// ready is set right away on the calling thread, before the UI update runs; LEGEND_AUTOSTART=1
    /// launches as soon as the UI shows the ready state.
    /// </summary>
    void Ready(string s) { ready = true; UI(delegate { stText = s; stPct = 1; startText = "เริ่มเกม"; Invalidate(false); if (Environment.GetEnvironmentVariable("LEGEND_AUTOSTART") == "1") Launch(); }); }
    void Launch()
    {
        // Guards against a second start while one is being watched or before preparation ends.
        if (!ready || launching) return;
        // LEGEND_GAME_EXE overrides the default game executable beside the launcher.
        gameExe = Environment.GetEnvironmentVariable("LEGEND_GAME_EXE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LegendChibi.exe");
        if (!File.Exists(gameExe)) { MessageBox.Show(this, "ไม่พบไฟล์เกม LegendChibi.exe\nกรุณาติดตั้งเกมใหม่", "Legend Online"); return; }
        try
        {
            // The progress file is named after the launcher's process id, so two launchers do not
            // share one; any stale copy is removed so old text cannot count as progress.
            progFile = Path.Combine(Path.GetTempPath(), "legend_launch_" + Process.GetCurrentProcess().Id + ".txt");
            try { if (File.Exists(progFile)) File.Delete(progFile); } catch { }
            var psi = new ProcessStartInfo(gameExe) { WorkingDirectory = Path.GetDirectoryName(gameExe), UseShellExecute = false };
            string args = Environment.GetEnvironmentVariable("LEGEND_GAME_ARGS") ?? "";
            // With DX11 on in the ini, a rendering-driver argument is placed before any
            // user-supplied LEGEND_GAME_ARGS.
            if (ReadIni().Contains("dx11=1")) args = ("--rendering-driver opengl3_angle " + args).Trim();
            psi.Arguments = args;
            // The game learns where to write progress through the CHIBI_LAUNCH environment
            // variable.
            psi.EnvironmentVariables["CHIBI_LAUNCH"] = progFile;
            // t0 is set before Process.Start, and two seconds earlier, so the new process's start
            // time always passes the StartTime >= t0 test in GameProcs.
            t0 = DateTime.Now.AddSeconds(-2);
            Process.Start(psi);
            // launching is set only after Process.Start succeeds; an exception leaves the button
            // usable.
            launching = true;
            startText = "กำลังเปิด..."; Invalidate(false);
            // The launcher goes topmost and its bar resets to 0% while the game loads.
            TopMost = true; St("กำลังเปิดเกม...", 0);
            new Thread(Watch) { IsBackground = true }.Start();
        }
        catch (Exception ex) { MessageBox.Show(this, "เปิดเกมไม่สำเร็จ: " + ex.Message, "Legend Online"); }
    }
    List<Process> GameProcs()
    {
        var list = new List<Process>();
        // Returns only processes with the game's image name started since t0; any other process,
        // or one whose StartTime throws, is disposed right away. The caller owns the returned
        // objects.
        try { foreach (var q in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(gameExe))) { try { if (q.StartTime >= t0) { list.Add(q); continue; } } catch { } q.Dispose(); } } catch { }
        return list;
    }
    void Watch()
    {
        // dead is when the game processes were first seen gone, vis is when a game window first
        // appeared (-1 until then), and done means the game has written at least one progress
        // line.
        var sw = Stopwatch.StartNew(); long dead = -1, vis = -1; bool done = false; string prev = "";
        var hid = new HashSet<IntPtr>();
        while (true)
        {
            // Polls every 15 ms for the first 15 s to catch windows quickly, then every 60 ms.
            Thread.Sleep(sw.ElapsedMilliseconds < 15000 ? 15 : 60);
            long el = sw.ElapsedMilliseconds;
            var procs = GameProcs();
            // Absence must last over 4 s before it counts as failure; the message depends on
            // whether the game ever reported progress.
            if (procs.Count == 0) { if (dead < 0) dead = el; else if (el - dead > 4000) { Fail(done ? "เกมปิดไปก่อนพร้อมเล่น · กดเริ่มเกมอีกครั้ง" : "เปิดเกมไม่สำเร็จ · ลองติ๊กโหมด DX11 ในหน้าตั้งค่า แล้วเริ่มใหม่"); return; } }
            else dead = -1;
            foreach (Process q in procs)
                try
                {
                    // Refresh is needed because MainWindowHandle is cached; processes with no
                    // window yet are skipped until a later poll.
                    q.Refresh(); IntPtr h = q.MainWindowHandle; if (h == IntPtr.Zero) continue;
                    // Every poll passes the window handle to W32.Hide again; hid collects each
                    // handle once, so they can all be passed to W32.Show at the end.
                    W32.Hide(h);
                    if (hid.Add(h)) { try { W32.AllowSetForegroundWindow(q.Id); } catch { } }
                    if (vis < 0) vis = el;
                }
                catch { }
                finally { q.Dispose(); }
            // The game may hold the file open for writing, so it is opened with shared read, write
            // and delete; a missing or locked file reads as empty.
            string cur = ""; try { using (var fs = new FileStream(progFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) using (var sr = new StreamReader(fs, Encoding.UTF8)) cur = sr.ReadToEnd().Trim(); } catch { }
            // Only new, non-empty content is processed, so an unchanged line does not cause a
            // repaint each poll.
            if (cur != "" && cur != prev)
            {
                prev = cur;
                // Any text at all counts as progress, which turns off the 20 s window fallback
                // below.
                done = true;
                if (cur != "done")
                {
                    // The format is "fraction|text"; e.g. "0.42|loading" shows "loading" at 42%.
                    // With no bar, or with a bar at index 0, the whole line is the text and p
                    // stays -1 (indeterminate).
                    int q = cur.IndexOf('|'); double p = -1;
                    if (q > 0) double.TryParse(cur.Substring(0, q), NumberStyles.Float, CultureInfo.InvariantCulture, out p);
                    St(q > 0 ? cur.Substring(q + 1) : cur, p);
                }
            }
            // Fallback for a game that never writes progress: once its window has been up for 20
            // s, treat it as ready.
            bool vis2 = !done && vis >= 0 && el - vis > 20000;
            // Ends on "done", on the window fallback, or after 5 minutes in any case.
            if (cur == "done" || vis2 || el > 300000)
            {
                St("พร้อมเล่น!", 1);
                foreach (IntPtr h in hid) { try { W32.Show(h); } catch { } }
                try { File.Delete(progFile); } catch { }
                // The launcher closes once the game is ready; Fail is the only path that keeps it
                // open.
                UI(delegate { TopMost = false; Close(); }); break;
            }
        }
    }
    /// <summary>
    /// Resets launching so the button works again and shows s with an empty bar.
    /// </summary>
    void Fail(string s)
    {
        launching = false;
        UI(delegate { TopMost = false; stText = s; stPct = 0; startText = "เริ่มเกม"; Invalidate(false); });
    }

    // ---------- ตัวเปิดเกมอัปเดตตัวเอง ----------
    bool SelfUpdate(object lj)
    {
        // Skipped when P.Updated is set or LEGEND_NOSELFUP=1; returns true only when a replacement
        // has been started and this instance is closing.
        if (P.Updated || Environment.GetEnvironmentVariable("LEGEND_NOSELFUP") == "1") return false;
        // A missing or malformed "ver" makes the Version constructor throw, which means no update.
        Version lat; try { lat = new Version(S(lj, "ver")); } catch { return false; }
        // Only a strictly newer version triggers an update.
        if (lat <= typeof(P).Assembly.GetName().Version) return false;
        string url = S(lj, "url"), md5 = S(lj, "md5").ToLowerInvariant(); long size = L(lj, "size");
        // Plain-HTTP downloads are accepted only from the loopback address, and only when
        // LEGEND_LJ points the launcher at a test JSON.
        bool test = Environment.GetEnvironmentVariable("LEGEND_LJ") != null && url.StartsWith("http://127.0.0.1");
        // Requires HTTPS (or the test case), a positive size, and a 32-character MD5.
        if (!url.StartsWith("https://") && !test || size <= 0 || md5.Length != 32) return false;
        // The new build downloads beside the running exe as ".new"; the running exe becomes
        // ".old".
        string me = Application.ExecutablePath, nw = me + ".new", ol = me + ".old";
        try
        {
            St("กำลังอัปเดตตัวเปิดเกม...", 0);
            // Gets three tries with resume; a failure leaves the current launcher as it is.
            if (!Fetch(url, nw, size, md5, 3, delegate (long got) { St(string.Format("กำลังอัปเดตตัวเปิดเกม {0:0.0}/{1:0.0} MB", got / 1048576.0, size / 1048576.0), Math.Min(1, got / (double)size)); })) return false;
            // An ".old" left by an earlier update must go first, or the File.Move below would
            // fail.
            if (File.Exists(ol)) File.Delete(ol);
            File.Move(me, ol);                                 // ไฟล์ที่กำลังทำงานอยู่เปลี่ยนชื่อได้
            // If putting the new file in place fails, the old exe is moved back so the launcher
            // stays runnable.
            try { File.Move(nw, me); } catch { File.Move(ol, me); return false; }
            // Restarts with "--updated"; this instance closes through the UI thread and Work
            // returns early.
            Process.Start(new ProcessStartInfo(me, "--updated") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false });
            UI(delegate { Close(); });
            return true;
        }
        catch { return false; }
    }
    static void CleanOld()
    {
        string me = Application.ExecutablePath + ".old";
        // The replaced launcher may still be exiting, so deletion is retried up to 20 times, 300
        // ms apart, about 6 s at most.
        for (int i = 0; i < 20 && File.Exists(me); i++)
            try { File.Delete(me); } catch { Thread.Sleep(300); }
    }

    // ---------- ข่าว ----------
    void ReadNews(object lj)
    {
        // Reads news items from "news" using keys d, t and b; items without a title are skipped.
        var a = new List<string[]>();
        foreach (object o in A(lj, "news")) { string t = S(o, "t"); if (t != "") a.Add(new[] { S(o, "d"), t, S(o, "b") }); }
        // An empty or missing list keeps the current news.
        if (a.Count == 0) return;
        news = a;
        // The list is swapped on the worker thread; the news page refill and repaint run on the UI
        // thread.
        UI(delegate { newsPage.Fill(); Invalidate(); });
    }

    // ---------- ข้อมูลจาก web (JSON dynamic) ----------
    public static int I(object o, string k, int d) { var m = o as IDictionary<string, object>; object v; if (m == null || !m.TryGetValue(k, out v) || v == null) return d; try { return Convert.ToInt32(v); } catch { return d; } }
    static long L(object o, string k) { var m = o as IDictionary<string, object>; object v; if (m == null || !m.TryGetValue(k, out v) || v == null) return 0; try { return Convert.ToInt64(v); } catch { return 0; } }
    /// <summary>
    /// Missing or null values become "", so callers test for "" instead of null.
    /// </summary>
    public static string S(object o, string k) { var m = o as IDictionary<string, object>; object v; return m != null && m.TryGetValue(k, out v) && v != null ? v.ToString() : ""; }
    /// <summary>
    /// Yields nothing unless the value is a non-string collection, so a string value is not split
    /// into characters.
    /// </summary>
    static IEnumerable<object> A(object o, string k) { var m = o as IDictionary<string, object>; object v; if (m == null || !m.TryGetValue(k, out v) || !(v is IEnumerable) || v is string) yield break; foreach (object x in (IEnumerable)v) yield return x; }
    /// <summary>
    /// Copies the fields that planning and downloads use into a new dictionary, tagged with kind,
    /// so a missing field takes its default once here.
    /// </summary>
    static Dictionary<string, object> Ent(object e, string kind) { return new Dictionary<string, object> { { "build", I(e, "build", 0) }, { "file", S(e, "file") }, { "size", L(e, "size") }, { "md5", S(e, "md5") }, { "kind", kind }, { "url", S(e, "url") } }; }

    /// <summary>
    /// JavaScriptSerializer returns Dictionary&lt;string, object&gt; for objects and object[] for
    /// arrays, which the helpers above expect; the length limit is raised for large manifests.
    /// </summary>
    static readonly JavaScriptSerializer J = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

    // ---------- โซ่แพตช์บนเครื่อง ----------
    int BridgeBuild()
    {
        // The base build is the highest N among dir\patch_N.pck, starting at 267; e.g.
        // patch_300.pck gives 300 after the 6-character "patch_" prefix is removed.
        int b = 267;
        // Names whose suffix is not an integer are ignored; an unreadable folder leaves 267.
        try { foreach (string f in Directory.GetFiles(dir, "patch_*.pck")) { int n; if (int.TryParse(Path.GetFileNameWithoutExtension(f).Substring(6), out n)) b = Math.Max(b, n); } } catch { }
        return b;
    }
    List<object> ReadChain(int bridge)
    {
        try
        {
            var doc = J.DeserializeObject(File.ReadAllText(Path.Combine(cdir, "chain.json"))) as IDictionary<string, object>;
            // A recorded chain counts only if it was built on the same bridge; otherwise it reads
            // as empty and planning starts from the bridge.
            if (doc != null && I(doc, "bridge", -1) == bridge && doc.ContainsKey("files") && doc["files"] is IEnumerable) return new List<object>(A(doc, "files"));
        }
        catch { }
        return new List<object>();
    }
    /// <summary>
    /// Saves the chain with its bridge build so ReadChain can reject it after the bridge changes.
    /// </summary>
    void WriteChain(int bridge, List<object> files)
    {
        Directory.CreateDirectory(cdir);
        // Written to a temporary file first, then put in place, so a failed write leaves the
        // previous chain.json as it was.
        string tmp = Path.Combine(cdir, "chain.json.tmp"), dst = Path.Combine(cdir, "chain.json");
        File.WriteAllText(tmp, J.Serialize(new Dictionary<string, object> { { "bridge", bridge }, { "files", files } }), new UTF8Encoding(false));
        // File.Move does not overwrite, so the old file is deleted first.
        if (File.Exists(dst)) File.Delete(dst);
        File.Move(tmp, dst);
    }
    /// <summary>
    /// The local build is the last chain entry's build, or the bridge itself when the chain is
    /// empty.
    /// </summary>
    static int ChainTop(int bridge, List<object> files) { return files.Count > 0 ? I(files[files.Count - 1], "build", bridge) : bridge; }
    /// <summary>
    /// Follows deltas keyed by their prev build from from to exactly to; a gap, a non-increasing
    /// build, or an overshoot returns null.
    /// </summary>
    static List<object> Walk(Dictionary<int, Dictionary<string, object>> deltas, int from, int to)
    {
        var seq = new List<object>();
        int b = from;
        for (; b < to; )
        {
            // E.g. from=270, to=275 with deltas 270→272 and 272→275 gives two entries; without a
            // delta for 272 it returns null.
            Dictionary<string, object> d; if (!deltas.TryGetValue(b, out d)) return null;
            int nx = I(d, "build", 0); if (nx <= b) return null;
            seq.Add(d); b = nx;
        }
        // When from already equals to, the loop does not run and an empty sequence is returned.
        return b == to ? seq : null;
    }
    /// <summary>
    /// Total download size of a list, used for the progress totals and for choosing between plans.
    /// </summary>
    static long Cost(List<object> fl) { long s = 0; foreach (object x in fl) s += L(x, "size"); return s; }

    /// <summary>
    /// Result of MakePlan: ok means files (possibly empty) bring the local chain to latest; chain
    /// is the list to record afterwards.
    /// </summary>
    class Plan
    {
        public bool ok, reset;
        public List<object> files = new List<object>();    // โหลด
        public List<object> chain;                          // สถานะที่เป็นจริง
        public Dictionary<string, object> bridge;           // แพตช์ฐาน เมื่อไม่ตรงรุ่น
        public int latest;
    }
    static Plan MakePlan(object info, int bridge, List<object> have, bool noRoll)
    {
        var r = new Plan();
        // Manifests with a "pv" below 2 give a plan that is not ok and has no bridge.
        if (I(info, "pv", 0) < 2) return r;
        // "latest" falls back to "build", then to 0.
        r.latest = I(info, "latest", I(info, "build", 0));
        object br = ((IDictionary<string, object>)info).ContainsKey("bridge") ? ((IDictionary<string, object>)info)["bridge"] : null;
        // A local bridge that differs from the server's cannot be patched; only a newer server
        // bridge is offered for download, and an older or missing one gives up.
        if (br == null || I(br, "build", -1) != bridge)
        {
            if (br != null && I(br, "build", -1) > bridge) r.bridge = Ent(br, "bridge");
            return r;
        }
        int have_b = ChainTop(bridge, have);
        // Already at or past latest: the plan is ok, has no files, and keeps the current chain.
        if (have_b >= r.latest) { r.ok = true; r.chain = have; return r; }
        var deltas = new Dictionary<int, Dictionary<string, object>>();
        // Deltas are indexed by their prev build; with duplicate prevs, the last one listed wins.
        foreach (object d in A(info, "deltas")) { var x = Ent(d, "delta"); int pv = I(d, "prev", -1); x["prev"] = pv; deltas[pv] = x; }
        // The plain path continues the existing chain with deltas; it is null when no delta
        // sequence exists.
        var seq = Walk(deltas, have_b, r.latest);
        bool reset = false;
        if (!noRoll)
        {
            foreach (object ro in A(info, "rollups"))
            {
                // A rollup applies only to this bridge, must move past the current build, and must
                // not pass latest.
                if (I(ro, "base", -1) != bridge) continue;
                int mb = I(ro, "build", 0);
                // e.g. have_b=270, latest=280: a rollup to 278 is considered, and one to 270 or
                // 285 is skipped.
                if (mb <= have_b || mb > r.latest) continue;
                // The deltas from the rollup's build to latest must also exist.
                var tail = Walk(deltas, mb, r.latest); if (tail == null) continue;
                List<object> alt = new List<object> { Ent(ro, "roll") }; alt.AddRange(tail);
                // A rollup path wins when no delta path exists, when it is smaller in bytes, or
                // when it ties on bytes with fewer files; reset marks that it replaces the chain.
                if (seq == null || Cost(alt) < Cost(seq) || Cost(alt) == Cost(seq) && alt.Count < seq.Count) { seq = alt; reset = true; }
            }
        }
        // No path at all gives a failed plan.
        if (seq == null) return r;
        r.ok = true; r.files = seq; r.reset = reset;
        // A rollup path becomes the whole new chain; a delta path is added after the existing
        // chain.
        if (reset) r.chain = seq; else { r.chain = new List<object>(have); r.chain.AddRange(seq); }
        return r;
    }

    // ---------- ไฟล์ ----------
    static string Md5(string p) { using (var md5 = MD5.Create()) using (var fs = File.OpenRead(p)) { var h = md5.ComputeHash(fs); var sb = new StringBuilder(); foreach (byte c in h) sb.Append(c.ToString("x2")); return sb.ToString(); } }
    /// <summary>
    /// Returns -1 for a missing or unreadable file, so a zero-byte file can be told apart from a
    /// missing one.
    /// </summary>
    static long Len(string p) { try { return File.Exists(p) ? new FileInfo(p).Length : -1; } catch { return -1; } }
    /// <summary>
    /// Builds {url, tries} pairs in order: the entry's own HTTPS URL, then the HTTPS mirror with
    /// the file name (unless it equals the first), then the portal path with more tries.
    /// </summary>
    List<string[]> Urls(object info, object e)
    {
        var list = new List<string[]>();
        string file = S(e, "file"), url = S(e, "url"), mir = S(info, "mirror");
        if (url.StartsWith("https://")) list.Add(new[] { url, "2" });
        if (mir.StartsWith("https://"))
        {
            if (!mir.EndsWith("/")) mir += "/";
            // A missing trailing slash is added so mirror and file name join correctly.
            if (mir + file != url) list.Add(new[] { mir + file, "2" });
        }
        // The portal fallback is always added, with 4 tries against 2 for the others.
        list.Add(new[] { Portal + "/godot/chibi_pc2/" + file + "?direct=1", "4" });
        return list;
    }
    /// <summary>
    /// Downloads into path.part with resume and verification, then moves it to path; returns false
    /// once all tries have failed. prog gets the bytes received so far in the file.
    /// </summary>
    bool Fetch(string url, string path, long size, string md5, int tries, Action<long> prog)
    {
        string part = path + ".part";
        // An existing final file of the right size with a matching MD5 (or no MD5 given) counts as
        // done; a mismatch is deleted and downloaded again.
        if (size > 0 && Len(path) == size) { if (md5 == "" || Md5(path) == md5) return true; File.Delete(path); }
        for (int attempt = 0; attempt < tries; attempt++)
        {
            // Tries are spaced more widely each time: 0, 1.5 s, then 3 s.
            if (attempt > 0) Thread.Sleep(1500 * attempt);
            try
            {
                // Resumes from any partial file; one longer than the expected size is discarded.
                long have = Math.Max(Len(part), 0);
                if (size > 0 && have > size) { File.Delete(part); have = 0; }
                if (size <= 0 || have < size)
                {
                    var req = (HttpWebRequest)WebRequest.Create(url);
                    req.UserAgent = "LegendLauncher/2.0"; req.Timeout = 25000; req.ReadWriteTimeout = 25000;
                    req.AutomaticDecompression = DecompressionMethods.None;
                    // Resume asks for a byte range starting at the bytes already held.
                    if (have > 0) req.AddRange(have);
                    using (var resp = (HttpWebResponse)req.GetResponse())
                    {
                        // If the server ignores the range and sends the whole file, the part file
                        // is overwritten from zero rather than appended to.
                        bool partial = have > 0 && resp.StatusCode == HttpStatusCode.PartialContent;
                        if (!partial) have = 0;
                        using (var inp = resp.GetResponseStream())
                        using (var outp = new FileStream(part, partial ? FileMode.Append : FileMode.Create, FileAccess.Write))
                        {
                            // Progress counts from the resumed offset, so a resumed file does not
                            // jump back to 0.
                            byte[] buf = new byte[65536]; int n; long got = have;
                            while ((n = inp.Read(buf, 0, buf.Length)) > 0) { outp.Write(buf, 0, n); got += n; prog(got); }
                        }
                    }
                }
                // A short download counts as a try without deleting anything, so the next try
                // resumes from where it stopped.
                if (size > 0 && Len(part) < size) continue;
                // Wrong length or wrong MD5 discards the part file; Md5 produces lowercase hex, so
                // expected hashes must be lowercase to match.
                if (size > 0 && Len(part) != size || md5 != "" && Md5(part) != md5) { File.Delete(part); continue; }
                if (File.Exists(path)) File.Delete(path);
                // The final name appears only after full verification, so a file at path is taken
                // as complete.
                File.Move(part, path);
                return true;
            }
            catch (WebException we) { var hr = we.Response as HttpWebResponse; if (hr != null && hr.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable) { try { File.Delete(part); } catch { } } }
            catch { continue; }
        }
        // Also reached when the last try was short or failed.
        return false;
    }
    bool FetchAny(object info, object e, string path, Action<long> prog)
    {
        // Each URL gets its full quota of tries before the next one; size and MD5 come from the
        // entry.
        foreach (string[] t in Urls(info, e)) if (Fetch(t[0], path, L(e, "size"), S(e, "md5"), int.Parse(t[1]), prog)) return true;
        return false;
    }
    static string Under(string baseDir, string name)
    {
        try
        {
            // Appending a separator stops a sibling folder with the same prefix from counting as
            // inside.
            string b = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string p = Path.GetFullPath(Path.Combine(baseDir, name));
            // Returns the full path only if name stays inside baseDir, so "..\\" or absolute names
            // are rejected with null.
            return p.StartsWith(b, StringComparison.OrdinalIgnoreCase) ? p : null;
        }
        catch { return null; }
    }
    bool FetchAll(object info, List<object> files)
    {
        Directory.CreateDirectory(cdir);
        // total sets the scale of the whole progress bar; base0 counts the bytes of files already
        // finished.
        long total = Cost(files), base0 = 0;
        foreach (object e in files)
        {
            // The delegate captures a copy of base0 for this file; e.g. files of 10 MB and 5 MB
            // with 2 MB of the second received show 12/15 MB and 0.8.
            long b0 = base0;
            // A file name that leaves the chain folder aborts the batch.
            string dest = Under(cdir, S(e, "file"));
            if (dest == null) return false;
            if (!FetchAny(info, e, dest, delegate (long got) { if (total > 0) St(string.Format("กำลังดาวน์โหลดแพตช์ {0:0.0}/{1:0.0} MB", (b0 + got) / 1048576.0, total / 1048576.0), Math.Min(1, (b0 + got) / (double)total)); })) return false;
            base0 += L(e, "size");
        }
        return true;
    }
    void Cleanup(List<object> keep)
    {
        // Keeps chain.json, each file named in keep, and those files' ".part" downloads; every
        // other file in the chain folder is deleted, including ".rng" files and chain.json.tmp.
        var want = new HashSet<string>(); foreach (object e in keep) want.Add(S(e, "file"));
        try
        {
            foreach (string f in Directory.GetFiles(cdir))
            {
                string n = Path.GetFileName(f);
                if (n == "chain.json") continue;
                // Strips ".part" or ".rng" to find the base name, e.g. "d1.pck.part" becomes
                // "d1.pck".
                string baseName = n.EndsWith(".part") ? n.Substring(0, n.Length - 5) : n.EndsWith(".rng") ? n.Substring(0, n.Length - 4) : n;
                // For a ".rng" file the base name never equals the file name, so it is always
                // deleted.
                if (want.Contains(baseName) && (baseName == n || n.EndsWith(".part"))) continue;
                try { File.Delete(f); } catch { }
            }
        }
        catch { }
    }
    static object GetJson(string url)
    {
        // A tick-based query parameter avoids cached replies; any network or parse error returns
        // null.
        try { var c = new WebClient { Encoding = Encoding.UTF8 }; c.Headers.Add("User-Agent", "LegendLauncher/2.0"); return J.DeserializeObject(c.DownloadString(url + (url.Contains("?") ? "&" : "?") + "t=" + DateTime.UtcNow.Ticks)); }
        catch { return null; }
    }

    // ---------- ตรวจ & เตรียม ----------
    void Work()
    {
        try
        {
            // Removes the ".old" left by a self-update before anything else.
            CleanOld();
            Directory.CreateDirectory(cdir);
            St("กำลังตรวจสอบอัปเดต...", -1);
            // LEGEND_LJ can replace the launcher JSON URL; an unreachable or non-object reply
            // skips self-update and news but still goes on to patching.
            object lj = GetJson(Environment.GetEnvironmentVariable("LEGEND_LJ") ?? Portal + "/godot/chibi_pc2/launcher.json");
            if (lj is IDictionary<string, object>)
            {
                // A started self-update ends the worker; this instance is closing.
                if (SelfUpdate(lj)) return;
                ReadNews(lj);
            }
            // LEGEND_NOPATCH=1 skips all patch checks.
            if (Environment.GetEnvironmentVariable("LEGEND_NOPATCH") == "1") { Ready("พร้อมเล่น (ทดสอบ · ไม่ตรวจแพตช์)"); return; }
            object info = GetJson(Portal + "/godot/chibi_pc2/version.json");
            if (!(info is IDictionary<string, object>)) { Ready("ออฟไลน์ · เข้าเกมด้วยเวอร์ชันในเครื่อง"); return; }
            // Stored for the final ready message.
            latest = I(info, "latest", I(info, "build", 0));
            // A second pass runs only after a new bridge has been downloaded, so the chain is
            // planned again on it; if the bridge still does not match, the second pass falls
            // through to "cannot prepare".
            for (int attempt = 0; attempt < 2; attempt++)
            {
                int bridge = BridgeBuild();
                var have = ReadChain(bridge);
                Plan pl = MakePlan(info, bridge, have, false);
                // A newer server bridge is saved into dir as a patch_N.pck, which raises
                // BridgeBuild on the next pass.
                if (!pl.ok && pl.bridge != null && attempt == 0)
                {
                    St("กำลังดาวน์โหลดแพตช์ฐาน...", 0);
                    long sz = L(pl.bridge, "size");
                    string bdest = Under(dir, S(pl.bridge, "file"));
                    if (bdest == null || !FetchAny(info, pl.bridge, bdest, delegate (long got) { if (sz > 0) St(string.Format("กำลังดาวน์โหลดแพตช์ฐาน {0:0.0}/{1:0.0} MB", got / 1048576.0, sz / 1048576.0), Math.Min(1, got / (double)sz)); }))
                    { Ready("ดาวน์โหลดแพตช์ไม่สำเร็จ · กดเริ่มเกมได้ (เกมจะลองโหลดเอง)"); return; }
                    // The next pass reads the new bridge; the old chain no longer matches it and
                    // is ignored.
                    continue;
                }
                // Ready does not wait for the downloads to finish, but every download failure
                // still ends in Ready, so the button is always enabled.
                if (pl.ok && pl.files.Count > 0)
                {
                    St("กำลังดาวน์โหลดแพตช์...", 0);
                    Plan use = pl;
                    if (!FetchAll(info, pl.files))
                    {
                        // A failed delta download has no fallback; a failed rollup plan is planned
                        // again with rollups off and downloaded delta by delta.
                        if (!pl.reset) { Ready("ดาวน์โหลดแพตช์ไม่สำเร็จ · กดเริ่มเกมได้ (เกมจะลองโหลดเอง)"); return; }
                        // noRoll forces the plan built only from deltas on top of the existing
                        // chain.
                        Plan full = MakePlan(info, bridge, have, true);
                        if (!full.ok || full.files.Count == 0 || !FetchAll(info, full.files)) { Ready("ดาวน์โหลดแพตช์ไม่สำเร็จ · กดเริ่มเกมได้ (เกมจะลองโหลดเอง)"); return; }
                        use = full;
                    }
                    // The chain is recorded only after every file is fetched and verified, so
                    // chain.json never lists a file that failed to download.
                    WriteChain(bridge, use.chain);
                    // Removes superseded chain files, such as deltas replaced by a rollup.
                    Cleanup(use.chain);
                }
                else if (pl.ok) Cleanup(have);
                else { Ready("เตรียมแพตช์ไม่ได้ · กดเริ่มเกมได้ (เกมจะลองโหลดเอง)"); return; }
                // Success, or being already up to date, ends the loop after one pass.
                break;
            }
            // Reached after the loop, including when the second pass has also ended with "cannot
            // prepare"; any exception instead becomes a ready message that includes the error
            // text.
            Ready("พร้อมเล่น · เวอร์ชัน " + latest);
        }
        catch (Exception e) { Ready("ตรวจอัปเดตไม่สำเร็จ (" + e.Message + ") · กดเริ่มเกมได้"); }
    }
}
