using System.Drawing;
using System.Windows.Forms;

namespace GameBox.UI.Custom
{
    /// <summary>
    /// 图片按钮：按鼠标状态显示 normalImage、overImage 或 pressImage，标题居中
    /// </summary>
    public class GameButton : UserControl
    {
        private Image _normalImage;
        private Image _overImage;
        private Image _pressImage;
        private string _title;
        private bool mouseOver = false;
        /// <summary>
        /// Press takes priority over hover: OnPaint shows pressImage while pressed, even after the
        /// mouse has left.
        /// </summary>
        private bool mousePressed = false;

        public GameButton()
        {
            // Repaints on every enter, leave, down and up, so double buffering keeps them from
            // flickering.
            DoubleBuffered = true;
        }

        public Image normalImage { get { return _normalImage; } set { _normalImage = value; Invalidate(); } }

        public Image overImage { get { return _overImage; } set { _overImage = value; Invalidate(); } }

        public Image pressImage { get { return _pressImage; } set { _pressImage = value; Invalidate(); } }

        public string title { get { return _title; } set { _title = value; Invalidate(); } }

        /// <summary>
        /// Unlike the image and title setters, titleColor and font do not call Invalidate. A change
        /// shows only at the next repaint.
        /// </summary>
        public Color titleColor { get; set; }

        /** 标题字体；为 null 时用控件的 Font */
        public Font font { get; set; }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            mouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            mouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button shows the pressed image. Any other button clears it.
            mousePressed = e.Button == MouseButtons.Left;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mousePressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image image = mousePressed ? pressImage : mouseOver ? overImage : normalImage;
            // With no image, only the background is drawn. The image is stretched to the whole
            // client area.
            if (image != null) e.Graphics.DrawImage(image, ClientRectangle);
            if (!string.IsNullOrEmpty(title))
            {
                TextRenderer.DrawText(e.Graphics, title, font ?? Font, ClientRectangle, titleColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
