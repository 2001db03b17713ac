using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalnoTia.Utils;

namespace GameBox.Utils
{
    /// <summary>
    /// Where the program's resources live and how its windows face. The artwork is not part of
    /// this source: the icons and the login background are blank placeholders.
    /// </summary>
    class GameResource
    {
        public static string resourceRoot()
        {
            return "/GameBox;component/";
        }

        public static void autoDirection(Window window)
        {
            window.FlowDirection = GameGlobal.isArabic() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public static ImageSource gameWindowIcon()
        {
            return blank(32, 32);
        }

        public static ImageSource loginBackgroundImage()
        {
            return blank(980, 460);
        }

        public static System.Drawing.Icon gameFormIcon()
        {
            return System.Drawing.SystemIcons.Application;
        }

        private static ImageSource blank(int width, int height)
        {
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, new byte[width * height * 4], width * 4);
        }
    }
}
