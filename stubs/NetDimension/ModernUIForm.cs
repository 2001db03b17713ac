// Stand-in for NetDimension.WinForm.ModernUIForm (a borderless-form library that no registry
// serves): a borderless Form that draws a one-pixel border in BorderColor and asks Windows for a
// drop shadow; ShadowColor is kept for the designer code that sets it.
using System.Drawing;
using System.Windows.Forms;

namespace NetDimension.WinForm
{
    public class ModernUIForm : Form
    {
        public Color BorderColor { get; set; } = Color.Black;

        public Color ShadowColor { get; set; } = Color.Black;

        public ModernUIForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= 0x00020000; // CS_DROPSHADOW
                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(BorderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }
    }
}
