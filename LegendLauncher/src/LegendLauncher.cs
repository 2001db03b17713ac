using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

class Glass : Panel
{
    public int Alpha = 200, Radius = 14; public bool Border = true;
    public Glass()
    {
        // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer lets OnPaint draw the
        // whole control into a back buffer, which avoids flicker. SupportsTransparentBackColor has
        // to be set before the next line can assign Color.Transparent.
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        BackColor = Color.Transparent;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
        // Subtracting one from the width and height keeps the 1-pixel outline inside the client
        // area. With the full size, the right and bottom edges of the border would be clipped.
        Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
        using (GraphicsPath p = T.Round(r, Radius))
        {
            // The fill is a fixed near-black whose opacity is Alpha, so a Card at 150 lets more of
            // its parent show through than a Page at 214.
            using (SolidBrush b = new SolidBrush(Color.FromArgb(Alpha, 9, 9, 16))) g.FillPath(b, p);
            if (Border) using (Pen pen = new Pen(Color.FromArgb(150, T.GOLD), 1f)) g.DrawPath(pen, p);
        }
        // The base call comes after the custom drawing, so handlers attached to the Paint event
        // draw on top of the glass.
        base.OnPaint(e);
    }
}

class Page : Glass   // พื้นกระจกสำหรับหน้าเมนู
{
    /// <summary>
    /// Pages are more opaque and more rounded than the Glass defaults, so menu text stays readable
    /// over whatever lies behind them.
    /// </summary>
    public Page() { Alpha = 214; Radius = 16; }
    /// <summary>
    /// Places the heading at (26,16) and, only when sub is not empty, a subtitle at (28,52). Both
    /// sit above the divider OnPaint draws at y=80, which is why subclass content starts around Top
    /// 94.
    /// </summary>
    protected Label Title(string t, string sub)
    {
        Label l = T.L(t, 17f, T.GOLD2, FontStyle.Bold); l.Left = 26; l.Top = 16; Controls.Add(l);
        if (sub != "") { Label s = T.L(sub, 9.5f, T.MUTED, FontStyle.Regular); s.Left = 28; s.Top = 52; Controls.Add(s); }
        return l;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        // The base paint runs first, so the divider lands on top of the glass fill instead of
        // being covered by it.
        base.OnPaint(e);
        Graphics g = e.Graphics;
        // An angle of 0 makes the gradient run horizontally, from solid gold to fully transparent
        // gold across 200 px. The line fades out toward the right.
        using (LinearGradientBrush br = new LinearGradientBrush(new Rectangle(28, 80, 200, 2), T.GOLD, Color.FromArgb(0, T.GOLD), 0f))
            g.FillRectangle(br, 28, 80, 200, 2);
    }
}

class Card : Glass
{
    /// <summary>
    /// Cards use a lighter fill and tighter corners than Page, so they read as inset boxes when
    /// placed on a page.
    /// </summary>
    public Card() { Alpha = 150; Radius = 12; }
}

// ===== ข่าวสาร =====
class NewsPage : Page
{
    LForm f; Panel list;
    public NewsPage(LForm form)
    {
        f = form;
        Title("ข่าวสาร", "อัปเดตล่าสุดของเกม");
        // AutoScroll shows a scrollbar once the stacked news items grow taller than 296 px.
        list = new Panel { Left = 26, Top = 94, Width = 690, Height = 296, AutoScroll = true, BackColor = Color.FromArgb(16, 16, 24) };
        Controls.Add(list);
        // Fill runs once here. It is public, so it can be called again to rebuild the list after
        // f.news changes.
        Fill();
    }
    /// <summary>
    /// Each entry is read as three strings: index 1 is the headline, index 0 is an optional tag
    /// line, and index 2 is the body. Items are stacked top to bottom with 8 px gaps, and each item
    /// is sized to fit its wrapped body.
    /// </summary>
    public void Fill()
    {
        // Clearing first makes a repeat call replace the items instead of appending to them. yy
        // holds the Top of the next item.
        list.Controls.Clear(); int yy = 0;
        foreach (string[] n in f.news)
        {
            // Items are 664 px wide inside the 690 px list, which leaves room for the vertical
            // scrollbar.
            Panel item = new Panel { Left = 0, Top = yy, Width = 664, BackColor = Color.FromArgb(24, 24, 36) };
            Label d = new Label { Left = 16, Top = 10, Width = 632, Height = 24, Font = T.F(11.5f, FontStyle.Bold), ForeColor = T.GOLD2, BackColor = Color.Transparent, Text = n[1] };
            item.Controls.Add(d);
            int y2 = 36;
            // A non-empty tag line takes 20 px and pushes the body down, so y2 becomes 56 instead
            // of 36. An empty string skips the tag line.
            if (n[0] != "") { item.Controls.Add(new Label { Left = 16, Top = y2, AutoSize = true, Font = T.F(8.5f), ForeColor = T.GOLD, BackColor = Color.Transparent, Text = n[0] }); y2 += 20; }
            Label txt = new Label { Left = 16, Top = y2, Font = T.F(9.5f), ForeColor = T.TEXT, BackColor = Color.Transparent, Text = n[2] };
            // A MaximumSize of width 632 and height 0, combined with AutoSize, wraps the text at
            // 632 px and lets the label grow only downward.
            txt.MaximumSize = new Size(632, 0); txt.AutoSize = true;
            item.Controls.Add(txt);
            // Example: with a tag line and a 60 px body, the height is 56 + 60 + 14 = 130, and the
            // next item starts at yy + 138.
            item.Height = y2 + txt.PreferredHeight + 14;
            // Draws a gold accent bar at the left edge, lined up with the headline label at Top
            // 10.
            item.Paint += delegate(object s, PaintEventArgs e) { using (var gb = new SolidBrush(T.GOLD)) { e.Graphics.FillRectangle(gb, 0, 10, 3, 22); } };
            list.Controls.Add(item);
            yy += item.Height + 8;
        }
    }
}

// ===== สมัครไอดี =====
class RegPage : Page
{
    TextBox u, p1, p2; Label msg; GoldButton go; LForm f;

    public RegPage(LForm form)
    {
        f = form;
        Title("สมัครไอดี", "ฟรี · ใช้ไอดีเดียวกันได้ทั้งเกม PC และเล่นบนเว็บ");
        Card c = new Card { Left = 26, Top = 96, Width = 410, Height = 294 };
        Controls.Add(c);
        // y is passed by ref through Field, and each call moves it down 64 px: 14, 78, 142, then
        // 206. The button therefore sits at 208 and the message at 256, both inside the 294 px
        // card.
        int y = 14;
        u = Field(c, "ไอดี (a-z 0-9 _ ยาว 4–16 ตัว)", ref y, false);
        p1 = Field(c, "รหัสผ่าน (อย่างน้อย 6 ตัว)", ref y, true);
        p2 = Field(c, "ยืนยันรหัสผ่าน", ref y, true);
        go = new GoldButton { Left = 16, Top = y + 2, Width = 378, Height = 44, Text = "สมัครเลย" };
        go.Font = T.F(13f, FontStyle.Bold);
        go.Click += delegate(object s, EventArgs e) { Submit(); };
        c.Controls.Add(go);
        msg = new Label { Left = 16, Top = y + 50, Width = 378, Height = 34, Font = T.F(9.5f), ForeColor = T.BAD, BackColor = Color.Transparent };
        c.Controls.Add(msg);

        Controls.Add(new Label { Left = 462, Top = 104, Width = 250, Height = 280, Font = T.F(10f), ForeColor = T.TEXT, BackColor = Color.Transparent,
            Text = "สมัครเสร็จแล้ว\n\n1. กด \"เริ่มเกม\" มุมขวาล่าง\n2. ล็อกอินด้วยไอดี/รหัสผ่านที่สมัคร\n3. สร้างตัวละคร แล้วเริ่มผจญภัยได้เลย\n\nเก็บรหัสผ่านไว้ให้ดี ทีมงานไม่ถามรหัสผ่านของคุณทุกกรณี" });
        // Pressing Enter in the confirm box submits the form. SuppressKeyPress stops the key from
        // also being handled by the TextBox.
        p2.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Return) { e.SuppressKeyPress = true; Submit(); } };
    }
    TextBox Field(Control c, string label, ref int y, bool pw)
    {
        Label l = T.L(label, 9.5f, T.MUTED); l.Left = 16; l.Top = y; c.Controls.Add(l);
        // MaxLength caps what can be typed at 64 characters. The id is then limited further to 16
        // characters by Submit's pattern.
        TextBox b = new TextBox { Left = 16, Top = y + 22, Width = 378, Font = T.F(12f), BackColor = Color.FromArgb(14, 14, 22), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle, UseSystemPasswordChar = pw, MaxLength = 64 };
        c.Controls.Add(b); y += 64; return b;
    }
    void Say(string s, bool ok) { msg.ForeColor = ok ? T.OK : T.BAD; msg.Text = s; }

    void Submit()
    {
        // The id is trimmed and lower-cased before validation, so " Hero_1 " is checked and sent
        // as "hero_1". The password is used exactly as typed.
        string user = u.Text.Trim().ToLowerInvariant(), pw = p1.Text;
        // The anchored pattern allows only ASCII lowercase letters, digits and underscore, 4 to 16
        // characters long. Thai letters or spaces inside the id fail it.
        if (!Regex.IsMatch(user, @"^[a-z0-9_]{4,16}$")) { Say("ไอดีต้องเป็น a-z 0-9 _ ยาว 4–16 ตัว", false); return; }
        if (pw.Length < 6) { Say("รหัสผ่านต้องยาวอย่างน้อย 6 ตัว", false); return; }
        if (pw != p2.Text) { Say("รหัสผ่านสองช่องไม่ตรงกัน", false); return; }
        // The button stays disabled until the UI callback at the end of the thread, which prevents
        // a second parallel request.
        go.Enabled = false; Say("กำลังสมัคร...", true);
        // The request runs off the UI thread so the window stays responsive for up to the 15 s
        // timeout. IsBackground lets the process exit without waiting for it.
        new Thread(delegate()
        {
            bool ok = false; string res = "สมัครไม่สำเร็จ ลองใหม่อีกครั้ง";
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(LForm.Portal + "/godot/api/register");
                req.Method = "POST"; req.ContentType = "application/json"; req.UserAgent = "LegendLauncher/2.0"; req.Timeout = 15000;
                // The build header carries f.latest when it is positive and 9999 otherwise; for
                // example, a latest of 0 sends "9999".
                req.Headers["X-Game-Build"] = (f.latest > 0 ? f.latest : 9999).ToString();
                // The body is a JSON object with exactly two keys, "user" and "pass".
                byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(
                    new Dictionary<string, object> { { "user", user }, { "pass", pw } }));
                using (Stream rs = req.GetRequestStream()) rs.Write(body, 0, body.Length);
                // GetResponse throws WebException for error statuses, so reaching this block means
                // the server accepted the registration. The response body is not read.
                using (var r2 = (HttpWebResponse)req.GetResponse()) { ok = true; }
                res = "สมัครสำเร็จ! ไอดี " + user + " · กดเริ่มเกมแล้วล็อกอินได้เลย";
            }
            catch (WebException ex)
            {
                // This default stays when no response exists at all, such as on a timeout or a
                // refused connection.
                res = "เชื่อมต่อเซิร์ฟเวอร์ไม่ได้ ลองใหม่อีกครั้ง";
                // When the server answered with an error status, its JSON body is read for an
                // "error" field to choose a specific message.
                var resp = ex.Response as HttpWebResponse;
                if (resp != null)
                {
                    try
                    {
                        using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                        {
                            var j = new JavaScriptSerializer().DeserializeObject(sr.ReadToEnd());
                            // Known codes map to fixed messages. An unknown non-empty code is
                            // shown as is, and an empty one falls back to the generic failure
                            // text.
                            string code = LForm.S(j, "error");
                            if (code == "exists") res = "ไอดีนี้มีผู้ใช้แล้ว ลองใช้ไอดีอื่น";
                            else if (code == "weak") res = "รหัสผ่านต้องยาวอย่างน้อย 6 ตัว";
                            else if (code == "username") res = "ไอดีต้องเป็น a-z 0-9 _ ยาว 4–16 ตัว";
                            else if (code == "update") res = "ต้องอัปเดตเกมก่อน กดอัปเดตเกมแล้วลองใหม่";
                            else res = code != "" ? code : "สมัครไม่สำเร็จ ลองใหม่อีกครั้ง";
                        }
                    }
                    catch { res = "สมัครไม่สำเร็จ ลองใหม่อีกครั้ง"; }
                }
            }
            catch { res = "สมัครไม่สำเร็จ ลองใหม่อีกครั้ง"; }
            // BeginInvoke runs the result handling on the UI thread, the only thread allowed to
            // touch the controls. The empty catch absorbs the exception thrown when the page no
            // longer has a window handle.
            try
            {
                BeginInvoke((Action)delegate()
                {
                    go.Enabled = true; Say(res, ok);
                    // Only a success clears the two password boxes. The id box keeps its text.
                    if (ok) { p1.Text = ""; p2.Text = ""; }
                });
            }
            catch { }
        }) { IsBackground = true }.Start();
    }
}

// ===== วิธีเล่น =====
class GuidePage : Page
{
    public GuidePage()
    {
        Title("วิธีเล่น", "เริ่มต้นง่ายๆ ใน 5 นาที");
        Card a = new Card { Left = 26, Top = 96, Width = 330, Height = 294 };
        a.Controls.Add(new Label { Left = 16, Top = 12, Width = 300, Height = 274, Font = T.F(10f), ForeColor = T.TEXT, BackColor = Color.Transparent,
            Text = "การควบคุม\n\nเดิน            W A S D หรือคลิกพื้น\nโจมตี           คลิกมอนสเตอร์\nสกิล            ปุ่มตัวเลขบนแถบสกิล\nไอเทมด่วน    F1 – F10\nกระโดด        Space\nหลบ            Shift\nฟื้นที่เมือง     R (ตอนตาย)\nเมนูทั้งหมด    ปุ่ม ☰ มุมจอ" });
        Controls.Add(a);
        Card b = new Card { Left = 368, Top = 96, Width = 346, Height = 294 };
        b.Controls.Add(new Label { Left = 16, Top = 12, Width = 318, Height = 274, Font = T.F(10f), ForeColor = T.TEXT, BackColor = Color.Transparent,
            Text = "เส้นทางมือใหม่\n\n1. สร้างตัวละคร รับของเริ่มเกม\n2. ตีมอนรอบเมือง ทำเควสต์\n3. Lv10 เปลี่ยนอาชีพที่ NPC ในเมือง\n    (ได้อาวุธประจำอาชีพฟรี)\n4. ทุก 10 เลเวล มีบทสอนระบบใหม่\n5. ลองดาเมจที่ลานหุ่นฟางทางใต้เมือง\n6. บอสโลกทุกวัน 12:30 · 19:00 · 21:30\n7. Lv200+ ลงดันเจี้ยนระดับตำนาน" });
        Controls.Add(b);
    }
}

// ===== ตั้งค่า =====
class SetPage : Page
{
    LForm f; CheckBox fs, shadow, lowmem, autoq, fps, mute, dx11; ComboBox res; TrackBar vol; Label msg, volL;
    /// <summary>
    /// Render scales matched by index to the combo items, so index 0 (1.0) is "100%" and index 3
    /// (0.50) is "50%".
    /// </summary>
    static readonly double[] RES = { 1.0, 0.85, 0.70, 0.50 };

    /// <summary>
    /// The constructor leaves every control at its empty state. LoadSettings must be called to fill
    /// them from the saved file.
    /// </summary>
    public SetPage(LForm form)
    {
        f = form;
        Title("ตั้งค่า", "ตั้งค่าเกมก่อนเข้าเล่น (มีผลตอนเปิดเกมครั้งถัดไป)");
        Card a = new Card { Left = 26, Top = 94, Width = 346, Height = 252 };
        Card b = new Card { Left = 384, Top = 94, Width = 330, Height = 252 };
        Controls.Add(a); Controls.Add(b);

        a.Controls.Add(Head("ภาพ และ จอ"));
        fs = Cb(a, "เต็มจอ (FULLSCREEN)", 40);
        Label rl = T.L("ความละเอียดภาพ 3D", 10f, T.TEXT); rl.Left = 16; rl.Top = 72; a.Controls.Add(rl);
        res = new ComboBox { Left = 176, Top = 68, Width = 154, DropDownStyle = ComboBoxStyle.DropDownList, Font = T.F(10f), FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(14, 14, 22), ForeColor = Color.White };
        res.Items.AddRange(new object[] { "100% (คมสุด)", "85%", "70% (ลื่นขึ้น)", "50% (สเปกต่ำ)" });
        a.Controls.Add(res);
        shadow = Cb(a, "เงาคม (SHADOWS)", 104);
        autoq = Cb(a, "ปรับคุณภาพอัตโนมัติ (FPS ตก)", 132);
        lowmem = Cb(a, "ประหยัด RAM ในเมือง", 160);
        fps = Cb(a, "แสดง FPS", 188);
        dx11 = Cb(a, "การ์ดจอรุ่นเก่า 10-20 ซีรีส์ (ลดปัญหาจอขาว)", 216);

        b.Controls.Add(Head("เสียง"));
        volL = T.L("ระดับเสียงรวม", 10f, T.TEXT); volL.Left = 16; volL.Top = 44; b.Controls.Add(volL);
        vol = new TrackBar { Left = 12, Top = 68, Width = 304, Minimum = 0, Maximum = 100, TickFrequency = 10, BackColor = Color.FromArgb(20, 18, 24) };
        // This keeps the label in step while dragging. LoadSettings also sets the text itself,
        // because ValueChanged does not fire when the loaded value equals the current one.
        vol.ValueChanged += delegate(object s, EventArgs e) { volL.Text = "ระดับเสียงรวม " + vol.Value + "%"; };
        b.Controls.Add(vol);
        mute = Cb(b, "ปิดเสียงทั้งหมด", 118);
        b.Controls.Add(new Label { Left = 16, Top = 156, Width = 300, Height = 90, Font = T.F(9f), ForeColor = T.MUTED, BackColor = Color.Transparent,
            Text = "ตั้งค่าอื่นๆ (การแจ้งเตือน · ขนาด UI · PvP · ปุ่มควบคุม) ปรับได้ในเกม ☰ → ตั้งค่า" });

        GoldButton sv = new GoldButton { Left = 26, Top = 356, Width = 170, Height = 38, Text = "บันทึก" };
        sv.Font = T.F(12f, FontStyle.Bold);
        sv.Click += delegate(object s, EventArgs e) { Save(); };
        GhostButton rs2 = new GhostButton { Left = 208, Top = 356, Width = 160, Height = 38, Text = "คืนค่าเริ่มต้น" };
        // Puts the controls back to the same fallbacks LoadSettings uses, but nothing is written
        // until Save runs. The msg used here is assigned further down, before any click can occur.
        rs2.Click += delegate(object s, EventArgs e)
        {
            fs.Checked = true; res.SelectedIndex = 0; shadow.Checked = false; autoq.Checked = false;
            lowmem.Checked = false; fps.Checked = false; dx11.Checked = false; vol.Value = 80; mute.Checked = false;
            msg.Text = "กดบันทึกเพื่อใช้ค่าเริ่มต้น"; msg.ForeColor = T.MUTED;
        };
        msg = new Label { Left = 384, Top = 364, Width = 330, Height = 24, Font = T.F(10f), ForeColor = T.OK, BackColor = Color.Transparent };
        Controls.Add(sv); Controls.Add(rs2); Controls.Add(msg);
    }

    Label Head(string t) { Label l = T.L(t, 11f, T.GOLD, FontStyle.Bold); l.Left = 16; l.Top = 10; return l; }
    CheckBox Cb(Control c, string t, int y)
    {
        CheckBox b = new CheckBox { Left = 16, Top = y, Width = 314, Height = 26, Text = t, Font = T.F(10f), ForeColor = T.TEXT, BackColor = Color.Transparent };
        c.Controls.Add(b); return b;
    }

    /// <summary>
    /// Returns the parsed settings object, or an empty dictionary when the file is missing,
    /// unreadable, or not a JSON object. Save builds on this result, so keys the launcher does not
    /// manage survive a save.
    /// </summary>
    Dictionary<string, object> Read()
    {
        try { if (File.Exists(f.setPath)) { var d = new JavaScriptSerializer().DeserializeObject(File.ReadAllText(f.setPath, new UTF8Encoding(false))) as Dictionary<string, object>; if (d != null) return d; } }
        catch { }
        return new Dictionary<string, object>();
    }
    /// <summary>
    /// Returns the default d when the key is missing, null, or not convertible. For example, "yes"
    /// throws inside Convert.ToBoolean and falls back to d, while a nonzero number counts as true.
    /// </summary>
    static bool B(Dictionary<string, object> j, string k, bool d)
    { object v; if (!j.TryGetValue(k, out v) || v == null) return d; try { return Convert.ToBoolean(v); } catch { return d; } }
    /// <summary>
    /// Invariant culture keeps "0.85" parsing the same way whatever the system locale's decimal
    /// separator is.
    /// </summary>
    static double D(Dictionary<string, object> j, string k, double d)
    { object v; if (!j.TryGetValue(k, out v) || v == null) return d; try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch { return d; } }

    public void LoadSettings()
    {
        var j = Read();
        fs.Checked = B(j, "fullscreen", true);
        // Picks the nearest scale. A saved 0.8 is 0.2, 0.05, 0.1 and 0.3 away from the four
        // entries, so index 1 (85%) is chosen. The strict < keeps the earlier index on ties.
        double r = D(j, "res", 1.0); int idx = 0;
        for (int i = 0; i < RES.Length; i++) if (Math.Abs(RES[i] - r) < Math.Abs(RES[idx] - r)) idx = i;
        res.SelectedIndex = idx;
        // Shadows show as on only when shd_off1 equals 1 as well. Save writes that value every
        // time, so a file never written by Save shows shadows off even if "shadow" is true.
        shadow.Checked = B(j, "shadow", false) && D(j, "shd_off1", 0) == 1;
        autoq.Checked = B(j, "autoq", false);
        lowmem.Checked = B(j, "lowmem", false);
        fps.Checked = B(j, "fps", false);
        // vol_m is clamped to 0..1 before scaling, so 1.5 becomes 100 and 0.333 becomes 33. This
        // keeps the value inside the TrackBar's range, where an out-of-range Value would throw.
        vol.Value = (int)Math.Round(Math.Max(0, Math.Min(1, D(j, "vol_m", 0.8))) * 100);
        volL.Text = "ระดับเสียงรวม " + vol.Value + "%";
        mute.Checked = B(j, "mute", false);
        // The old-graphics-card option is stored in the form's ini text rather than the JSON file,
        // and is detected by a plain substring match.
        dx11.Checked = f.ReadIni().Contains("dx11=1");
        msg.Text = "";
    }

    void Save()
    {
        var j = Read();
        j["fullscreen"] = fs.Checked;
        // Math.Max turns an unselected combo (index -1) into RES[0], so nothing is selected saves
        // as 1.0.
        j["res"] = RES[Math.Max(0, res.SelectedIndex)];
        // Writing shd_off1 = 1 here is what lets LoadSettings honour the shadow flag on the next
        // load.
        j["shadow"] = shadow.Checked; j["shd_off1"] = 1;
        j["autoq"] = autoq.Checked; j["lowmem"] = lowmem.Checked; j["fps"] = fps.Checked;
        // Volume is stored as a fraction, so a slider at 80 saves 0.8.
        j["vol_m"] = vol.Value / 100.0; j["mute"] = mute.Checked;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(f.setPath));
            // Writing to a .tmp file first leaves the existing settings intact if serialization or
            // the write fails. The old file is deleted before the move because File.Move fails
            // when the destination already exists.
            string tmp = f.setPath + ".tmp";
            File.WriteAllText(tmp, new JavaScriptSerializer().Serialize(j), new UTF8Encoding(false));
            if (File.Exists(f.setPath)) File.Delete(f.setPath);
            File.Move(tmp, f.setPath);
            // The ini is written only after the JSON file is in place. If this call throws, the
            // JSON has already been saved but the error message is still shown.
            f.WriteIni(dx11.Checked);
            msg.ForeColor = T.OK; msg.Text = "บันทึกแล้ว · มีผลตอนเปิดเกม";
        }
        catch (Exception ex) { msg.ForeColor = T.BAD; msg.Text = "บันทึกไม่สำเร็จ: " + ex.Message; }
    }
}

// ===== ปุ่มสีทอง =====
class GoldButton : Button
{
    public GoldButton()
    {
        FlatStyle = FlatStyle.Flat; FlatAppearance.BorderSize = 0;
        Font = T.F(15f, FontStyle.Bold); ForeColor = Color.FromArgb(48, 26, 2);
        Cursor = Cursors.Hand;
        // SupportsTransparentBackColor must be enabled before BackColor can be set to Transparent.
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
    }
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
        // Painting the parent's background first makes the area outside the rounded path show the
        // parent instead of a square corner.
        InvokePaintBackground(this, e);
        Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
        // A disabled button switches to a grey gradient, which is what RegPage's button shows
        // while a request is pending.
        Color top = Enabled ? Color.FromArgb(255, 228, 156) : Color.FromArgb(90, 90, 100);
        Color bot = Enabled ? Color.FromArgb(196, 128, 32) : Color.FromArgb(60, 60, 70);
        using (GraphicsPath p = T.Round(r, 10))
        {
            // A 90° angle runs the gradient from the top colour down to the bottom colour.
            using (LinearGradientBrush b = new LinearGradientBrush(r, top, bot, 90f)) g.FillPath(b, p);
            using (Pen pen = new Pen(Color.FromArgb(220, 255, 246, 214))) g.DrawPath(pen, p);
        }
        TextRenderer.DrawText(g, Text, Font, r, Enabled ? ForeColor : Color.FromArgb(170, 170, 180),
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}

class GhostButton : Button
{
    /// <summary>
    /// hot is true while the pointer is over the button. It raises the fill opacity in OnPaint.
    /// </summary>
    bool hot;
    public GhostButton()
    {
        FlatStyle = FlatStyle.Flat; FlatAppearance.BorderSize = 0;
        Font = T.F(10.5f, FontStyle.Bold); ForeColor = T.GOLD2;
        Cursor = Cursors.Hand;
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        BackColor = Color.Transparent;
    }
    /// <summary>
    /// Invalidate forces a repaint, so the hover fill changes as soon as the pointer enters or
    /// leaves.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e) { hot = true; Invalidate(); base.OnMouseEnter(e); }
    protected override void OnMouseLeave(EventArgs e) { hot = false; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias;
        InvokePaintBackground(this, e);
        Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
        using (GraphicsPath p = T.Round(r, 10))
        {
            // The fill alpha is 30 normally and 70 on hover, drawn over the parent background
            // painted just before.
            using (SolidBrush b = new SolidBrush(Color.FromArgb(hot ? 70 : 30, T.GOLD))) g.FillPath(b, p);
            using (Pen pen = new Pen(Color.FromArgb(200, T.GOLD))) g.DrawPath(pen, p);
        }
        TextRenderer.DrawText(g, Text, Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}
