/*
 * Shared names, sizes, fonts, colours and positions for the menu images made by BitmapGenerator
 * and BitmapManager.
 */
using System.Drawing;

namespace BDWriter
{
    public class Constants
    {
        public enum ImageType
        {
            TITLE_MENU,
            DURATION,
            DISK_NAME,
            FULL_MENU
        }
        public enum ManipulationMode
        {
            SAVE,
            GET
        }

        public static string BITMAP_FORMAT = "png";

        public static string DURATION_NAME = "Duration";
        public static string MENU_NAME = "Menu";
        public static string DISK_NAME = "DiskName";

        /// <summary>
        /// Titles per sheet. BitmapManager splits title lists by this.
        /// </summary>
        public static int ONE_SIDE_COUNT = 9;
        /// <summary>
        /// Row spacing in pixels. It is also the step BitmapManager passes to genPicture.
        /// </summary>
        public static int TITLE_STEP = 70;
        /// <summary>
        /// Maximum rendered widths in pixels, given to genPicture as maxWidth.
        /// </summary>
        public static int MAX_TEXT_LENGTH = 1120;
        public static int MAX_DISK_NAME_LENGTH = 1720;

        public static Font TITLE_FONT = new Font("Tahoma", 24);
        public static Font DISK_NAME_FONT = new Font("Tahoma", 32);

        public static Color TITLE_COLOR = Color.FromArgb(69, 38, 20);
        public static Color DISK_NAME_COLOR = Color.FromArgb(193, 73, 26);

        /// <summary>
        /// Top-left points where createFullBitmap draws the title and duration sheets on the
        /// background.
        /// </summary>
        public static int TITLE_X = 260;
        public static int TITLE_Y = 258;
        public static int DURATION_X = 1512;
        public static int DURATION_Y = 258;        
    }
}
