using System.Drawing;

namespace GameBox.Properties
{
    /// <summary>
    /// The game window's title-bar and tab images, blank placeholders like the others.
    /// </summary>
    internal partial class Resources
    {
        /// <summary>
        /// Expression-bodied, so each read calls blank again. The 35x35 size matches the navigation
        /// and "+" buttons. soundButton reassigns these on every toggle.
        /// </summary>
        internal static Bitmap navi_add_normal => blank(35, 35);
        internal static Bitmap navi_add_enter => blank(35, 35);
        internal static Bitmap navi_add_press => blank(35, 35);
        internal static Bitmap navi_about_normal => blank(35, 35);
        internal static Bitmap navi_about_enter => blank(35, 35);
        internal static Bitmap navi_about_press => blank(35, 35);
        internal static Bitmap navi_repair_normal => blank(35, 35);
        internal static Bitmap navi_repair_enter => blank(35, 35);
        internal static Bitmap navi_repair_press => blank(35, 35);
        internal static Bitmap navi_update_normal => blank(35, 35);
        internal static Bitmap navi_update_enter => blank(35, 35);
        internal static Bitmap navi_update_press => blank(35, 35);
        internal static Bitmap navi_sound_on_normal => blank(35, 35);
        internal static Bitmap navi_sound_on_enter => blank(35, 35);
        internal static Bitmap navi_sound_on_press => blank(35, 35);
        internal static Bitmap navi_sound_off_normal => blank(35, 35);
        internal static Bitmap navi_sound_off_enter => blank(35, 35);
        internal static Bitmap navi_sound_off_press => blank(35, 35);
        internal static Bitmap navi_min_normal => blank(35, 35);
        internal static Bitmap navi_min_enter => blank(35, 35);
        internal static Bitmap navi_min_press => blank(35, 35);
        /// <summary>
        /// 16x16 images for the tab close buttons, smaller than the 35x35 navigation buttons.
        /// </summary>
        internal static Bitmap tab_close_normal => blank(16, 16);
        internal static Bitmap tab_close_enter => blank(16, 16);
        internal static Bitmap tab_close_press => blank(16, 16);
    }
}
