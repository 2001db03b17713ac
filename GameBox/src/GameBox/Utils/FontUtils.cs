using System.Drawing;
using System.Windows.Forms;

namespace GameBox.Utils
{
    class FontUtils
    {
        /// <summary>
        /// The width in pixels of the text drawn in the font; the designers leave GameButton.font
        /// null, which measures in the default font. The last argument is a left margin added to
        /// the width.
        /// </summary>
        public static int GetStringLength(Font font, string text, int margin = 0)
        {
            return TextRenderer.MeasureText(text ?? "", font ?? Control.DefaultFont).Width + margin;
        }
    }
}
