using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BDWriter;
using Xunit;

namespace VideoConverter.Tests.BDWriter
{
    public class BitmapManagerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "bdmenu-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(_dir), Path.GetFileName(_dir) + "*"))
                File.Delete(file);
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private List<Bitmap> Sheets(string[] texts, Constants.ImageType type)
        {
            var bitmaps = new List<Bitmap>();
            Assert.True(BitmapManager.createBitmap(_dir, texts, ref bitmaps, type, Constants.ManipulationMode.GET));
            return bitmaps;
        }

        [Fact]
        public void MenuPagesAreDrawnFromTitleAndDurationSheets()
        {
            var titles = new string[10];
            var durations = new string[10];
            for (int i = 0; i < titles.Length; i++)
            {
                titles[i] = "Title " + i;
                durations[i] = "00:0" + i + ":00";
            }

            var titleSheets = Sheets(titles, Constants.ImageType.TITLE_MENU);
            var durationSheets = Sheets(durations, Constants.ImageType.DURATION);

            Assert.Equal(2, titleSheets.Count);
            Assert.Equal(9 * Constants.TITLE_STEP, titleSheets[0].Height);
            Assert.Equal(Constants.TITLE_STEP, titleSheets[1].Height);

            Assert.True(BitmapManager.createFullBitmap(_dir, titleSheets, durationSheets, true));
            // The page files are named as on Windows: "<folder>\Menu_<page>.png".
            using (var page = new Bitmap(_dir + "\\Menu_1.png"))
                Assert.Equal(new Size(1920, 1080), page.Size);
        }

        [Fact]
        public void EmptyTitleOrUnevenSheetsFail()
        {
            var bitmaps = new List<Bitmap>();
            Assert.False(BitmapManager.createBitmap(_dir, new[] { "A", "" }, ref bitmaps, Constants.ImageType.TITLE_MENU, Constants.ManipulationMode.GET));

            var titles = Sheets(new[] { "A" }, Constants.ImageType.TITLE_MENU);
            Assert.False(BitmapManager.createFullBitmap(_dir, titles, new List<Bitmap>(), false));
        }
    }
}
