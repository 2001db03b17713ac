using System.Drawing;

namespace GameBox.Properties
{
    /// <summary>
    /// The images that the forms name. The artwork is not part of this source: each is a blank
    /// placeholder of the size the forms show it at.
    /// </summary>
    internal partial class Resources
    {
        /// <summary>
        /// Every property below calls this, so each read returns a new Bitmap of the given size,
        /// never one shared between reads.
        /// </summary>
        private static Bitmap blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static Bitmap dialiog_doctor => blank(38, 40);
        internal static Bitmap dialiog_doctor_finish => blank(38, 40);
        internal static Bitmap dialiog_doctor_icon => blank(16, 16);
        /// <summary>
        /// Button images come as normal, enter and press sets of one size, matching GameButton's
        /// three states.
        /// </summary>
        internal static Bitmap dialog_button_normal => blank(86, 30);
        internal static Bitmap dialog_button_enter => blank(86, 30);
        internal static Bitmap dialog_button_press => blank(86, 30);
        internal static Bitmap dialog_cancle_button_normal => blank(75, 30);
        internal static Bitmap dialog_cancle_button_enter => blank(75, 30);
        internal static Bitmap dialog_cancle_button_press => blank(75, 30);
        internal static Bitmap dialog_confirm_button_normal => blank(75, 30);
        internal static Bitmap dialog_confirm_button_enter => blank(75, 30);
        internal static Bitmap dialog_confirm_button_press => blank(75, 30);
        internal static Bitmap dialog_finish_button_normal => blank(122, 30);
        internal static Bitmap dialog_finish_button_enter => blank(122, 30);
        internal static Bitmap dialog_finish_button_press => blank(122, 30);
        internal static Bitmap dialog_navi_background => blank(680, 35);
        internal static Bitmap dialog_tips_content_icon => blank(30, 30);
        internal static Bitmap dialog_tips_navi_icon => blank(12, 12);
        internal static Bitmap navi_close_normal => blank(35, 35);
        internal static Bitmap navi_close_enter => blank(35, 35);
        internal static Bitmap navi_close_press => blank(35, 35);
        internal static Bitmap navi_company_icon => blank(27, 27);
    }
}
