/*
 * Renders a set of title strings as anti-aliased text lines on a transparent 32-bit bitmap. Each
 * title is shortened one trailing character at a time until its measured width fits maxWidth. The
 * bitmap is as wide as the widest shortened title and step × count high. Invalid input, an
 * unsupported image type or any exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace BDWriter
{
    public class BitmapGenerator
    {
        private static string formatTitleWidth(int maxWidth, string title, Font font, ref int curWidth)
        {
            try
            {
                // A 1x1 scratch bitmap only supplies a Graphics for measuring. Widths are
                // truncated to whole pixels.
                Bitmap tempBitmap = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
                int width = 0;
                Graphics tempGraphics = Graphics.FromImage(tempBitmap);
                SizeF titleSize = tempGraphics.MeasureString(title, font);
                width = (int)titleSize.Width;
                while (width > maxWidth)
                {
                    title = title.Substring(0, title.Length - 1);
                    width = (int)tempGraphics.MeasureString(title, font).Width;
                }
                // The final fitted width goes back through curWidth so genPicture can size its
                // bitmap.
                curWidth = width;
                return title;
            }
            catch
            {
                return null;
            }
        }
        public static Bitmap genPicture(int step, int maxWidth, string[] titles, Constants.ImageType iType)
        {
            if ((step <= 0) || (maxWidth <= 0) || (titles == null) || (titles.Length <= 0))
                return null;
            try
            {
                foreach (String title in titles)
                {
                    // A single null or empty title rejects the whole set.
                    if (string.IsNullOrEmpty(title))
                        return null;
                }
                Color titleColor;
                Font curFont;
                switch (iType)
                {
                    case Constants.ImageType.DISK_NAME:
                        titleColor = Constants.DISK_NAME_COLOR;
                        curFont = Constants.DISK_NAME_FONT;
                        break;
                    case Constants.ImageType.TITLE_MENU:
                    case Constants.ImageType.DURATION:
                        titleColor = Constants.TITLE_COLOR;
                        curFont = Constants.TITLE_FONT;
                        break;
                    // FULL_MENU and any other value have no font or colour and return null.
                    default:
                        return null;
                }

                // Rows are drawn at Constants.TITLE_STEP spacing, not at step.
                int fullHeight = step * titles.Length;
                string curTitle = null;
                int fullWidth = 0;
                int curWidth = 0;
                List<string> curTitles = new List<string>();

                foreach (String title in titles)
                {
                    // A measuring failure for any title fails the whole picture.
                    if ((curTitle = formatTitleWidth(maxWidth, title, curFont, ref curWidth)) == null)
                    {
                        return null;
                    }
                    if (curWidth > fullWidth)
                    {
                        fullWidth = curWidth;
                    }
                    curTitles.Add(curTitle);
                }
                Bitmap mainBitmap = new Bitmap(fullWidth, fullHeight, PixelFormat.Format32bppArgb);
                mainBitmap.MakeTransparent();
                Graphics mainGraphics = Graphics.FromImage(mainBitmap);
                mainGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                mainGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                int index = 0;

                #region PartITextDrawing

                foreach (String title in curTitles)
                {
                    // The third title (index 2) is drawn at y = 2 × 70 = 140.
                    mainGraphics.DrawString(title, curFont, new SolidBrush(titleColor), 0, index * Constants.TITLE_STEP);
                    index++;
                }
                mainGraphics.Flush();
                #endregion

                return mainBitmap;
            }
            catch
            {
                return null;
            }
        }
    }
}
