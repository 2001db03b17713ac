using System.Collections;
using System.Windows.Forms;
using GalnoTia.Utils;

namespace GameBox.Utils
{
    class ScreenUtils
    {
        /// <summary>
        /// For a right-to-left language, mirrors each control's position in its parent and
        /// aligns its text to the right; otherwise the controls stay as they are.
        /// </summary>
        public static void autoDirection(IEnumerable controls)
        {
            if (!GameGlobal.isArabic()) return;
            foreach (Control control in controls)
            {
                control.Left = control.Parent.ClientSize.Width - control.Right;
                control.RightToLeft = RightToLeft.Yes;
            }
        }
    }
}
