/*
 * Splits title strings into sheets of at most ONE_SIDE_COUNT, renders each through
 * BitmapGenerator, and either saves it as a PNG or adds it to the caller's list. createFullBitmap
 * then composites matching title and duration sheets onto an embedded background and saves each
 * page. Both methods return false on bad input, a failed render or any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace BDWriter
{
    public class BitmapManager
    {
        public static bool createBitmap(string outputPath, string[] titles, ref List<Bitmap> bitmaps, Constants.ImageType iType, Constants.ManipulationMode mMode)
        {
            try
            {
                if ((outputPath == null) || (titles == null) || (titles.Length <= 0))
                    return false;
                // The directory is created even in GET mode, where nothing is written.
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }

                int titleMaxWidth = 0;
                string outputFilename = null;

                // The type picks the pixel width limit and the file name prefix. FULL_MENU and
                // other values return false.
                switch (iType)
                {
                    case Constants.ImageType.DISK_NAME:
                        titleMaxWidth = Constants.MAX_DISK_NAME_LENGTH;
                        outputFilename = Constants.DISK_NAME;
                        break;
                    case Constants.ImageType.DURATION:
                        titleMaxWidth = Constants.MAX_TEXT_LENGTH;
                        outputFilename = Constants.DURATION_NAME;
                        break;
                    case Constants.ImageType.TITLE_MENU:
                        titleMaxWidth = Constants.MAX_TEXT_LENGTH;
                        outputFilename = Constants.MENU_NAME;
                        break;
                    default:
                        return false;
                }
                // 20 titles give 20 / 9 = 2 full sheets plus 1 partial, so 3 sheets of 9, 9 and 2.
                int sheetCount = (titles.Length / Constants.ONE_SIDE_COUNT) + (titles.Length % Constants.ONE_SIDE_COUNT == 0 ? 0 : 1);
                string[] curTitles = null;
                if (mMode == Constants.ManipulationMode.GET)
                {
                    // GET replaces whatever list the caller passed. SAVE leaves it untouched.
                    bitmaps = new List<Bitmap>();
                }
                for (int i = 0; i < sheetCount; i++)
                {
                    // A full sheet copies nine titles. The last, partial sheet copies only what
                    // remains.
                    if (Constants.ONE_SIDE_COUNT * (1 + i) <= titles.Length)
                    {
                        curTitles = new string[Constants.ONE_SIDE_COUNT];
                        for (int j = 0; j < Constants.ONE_SIDE_COUNT; j++)
                        {
                            curTitles[j] = titles[Constants.ONE_SIDE_COUNT * i + j];
                        }
                    }
                    else
                    {
                        int remainingCount = titles.Length - Constants.ONE_SIDE_COUNT * i;
                        curTitles = new string[remainingCount];
                        for (int j = 0; j < remainingCount; j++)
                        {
                            curTitles[j] = titles[Constants.ONE_SIDE_COUNT * i + j];
                        }
                    }
                    Bitmap curPicture = null;
                    // Stops at the first failed sheet. Sheets already saved or added remain.
                    if ((curPicture = BitmapGenerator.genPicture(Constants.TITLE_STEP, titleMaxWidth, curTitles, iType)) == null)
                        return false;
                    else
                    {
                        switch (mMode)
                        {
                            case Constants.ManipulationMode.SAVE:
                                // Files are named like "Duration_0.png" and joined to outputPath
                                // with a backslash.
                                curPicture.Save(String.Format("{0}\\{1}_{2}.{3}", outputPath, outputFilename, i, Constants.BITMAP_FORMAT), ImageFormat.Png);
                                break;
                            case Constants.ManipulationMode.GET:
                                bitmaps.Add(curPicture);
                                break;
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool createFullBitmap(string outputPath, List<Bitmap> titles, List<Bitmap> durations, bool isNavigated)
        {
            try
            {
                // Title and duration sheets are paired by index, so the two lists need the same
                // count.
                if ((outputPath == null) || (titles == null) || (titles.Count <= 0) || (durations == null) || (durations.Count <= 0) || (titles.Count != durations.Count))
                    return false;
                if (!Directory.Exists(outputPath))
                {
                    Directory.CreateDirectory(outputPath);
                }
                Bitmap mainPicture = null;
                Graphics mainGraphics = null;
                for (int i = 0; i < titles.Count; i++)
                {
                    byte[] backgroundBytes = null;
                    // The background resource is chosen by isNavigated and read again for every
                    // page.
                    if (isNavigated)
                    {
                        backgroundBytes = (byte[])AlroTra.ResImages.ResourceManager.GetObject("jpg_bg");
                    }
                    else
                    {
                        backgroundBytes = (byte[])AlroTra.ResImages.ResourceManager.GetObject("jpg_bg_no_nav");
                    }

                    System.IO.Stream imageStream = new System.IO.MemoryStream(backgroundBytes, false);

                    mainPicture = new Bitmap(imageStream);
                    mainPicture.MakeTransparent();
                    mainGraphics = Graphics.FromImage(mainPicture);
                    // Title text goes at (260, 258) and durations at (1512, 258) on the
                    // background.
                    mainGraphics.DrawImage(titles[i], Constants.TITLE_X, Constants.TITLE_Y);
                    mainGraphics.DrawImage(durations[i], Constants.DURATION_X, Constants.DURATION_Y);
                    // These use the same "Menu_i.png" names as TITLE_MENU sheets saved by
                    // createBitmap, so in one folder one set overwrites the other.
                    mainPicture.Save(String.Format("{0}\\{1}_{2}.{3}", outputPath, Constants.MENU_NAME, i, Constants.BITMAP_FORMAT), ImageFormat.Png);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
