/*
 * Holds the Blu-ray output settings. The menu type and drive are loaded from the registry when the
 * object is built, and saved again at process exit and on finalization. Static helpers estimate
 * how long and how large a disc menu is, and grade how well a content size fits a standard or
 * dual-layer disc. FillDrives asks the burner for Blu-ray devices, keeps the entries that do not
 * start with "#", and selects the one matching the stored drive. LoadPreset builds a BD preset
 * from the first MP4 preset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Presets;
using WelroTo;
using VideoConverter.Tools;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models
{
    public class BDSettings : DiscSettings, IBDSettings
    {
        public const string DriveString = "BDDrive";
        public const string MenuTypeString = "BDMenuType";

        /// <summary>
        /// Volatile, so other threads see the latest value of this flag without taking a lock.
        /// </summary>
        public volatile bool IsCalculatingConvertSettings;

        public DiscSizes DiscSize { get; set; }

        private string _outputFileName;
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public BDWriter.BDMenuType MenuType { get; set; }

        public static TimeSpan MenuPageDuration
        {
            get { return TimeSpan.FromSeconds(60); }
        }

        public string OutputProperties { get; set; }

        public List<FormatCodecAudio> AudioFormats { get; set; }

        public List<FormatCodecVideo> VideoFormats { get; set; }

        public BDWriter.BDQualityType Quality { get; set; }

        public static int MenuAudioBitrate
        {
            get { return 256000; }
        }

        public static long MenuChapterPeriod = 900000000L;

        public static int MaxVideoBitrate
        {
            get { return 39000000; } // 39 Mbps
        }

        /// <summary>
        /// Disc capacities in bytes, compared directly against content sizes in CalculateQuality.
        /// </summary>
        public static double StandardBDSize = 24000000000;

        public static double DoubleLayerBDSize = 48000000000;

        public override string OutputFileName
        {
            get { return _outputFileName; }
            set
            {
                // A null value is stored as an empty string. Any real change of name clears
                // RewriteExistenedFile, while assigning the same name leaves the flag as it was.
                if (value == null)
                    value = "";
                var id = _outputFileName;
                _outputFileName = value;

                if (_outputFileName != id)
                    RewriteExistenedFile = false;
            }
        }



        public BDSettings()
        {
            Format = "BD";

            DiscSize = DiscSizes.BDStandard;
            
            // The base constructor has already loaded the output directory. The settings are
            // written both at process exit and by the finalizer, so they may be saved more than
            // once; both paths lock Regedit.
            ReadFromRegistry();
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }

        ~BDSettings()
        {
            WriteToRegistry();
        }

        void ReadFromRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(false);

                try
                {
                    // An invalid stored value makes the cast or read throw, and the menu type then
                    // falls back to ScrollOnePage.
                    MenuType = (BDWriter.BDMenuType)Regedit.GetValue(MenuTypeString, (int)BDWriter.BDMenuType.ScrollOnePage);
                } catch (Exception)
                {
                    MenuType = BDWriter.BDMenuType.ScrollOnePage;
                }

                CurrentDrive = Regedit.GetValue(DriveString, string.Empty);

                Regedit.Close();
            }
        }

        void WriteToRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(true);
                // The drive is saved only after a non-empty drive list has been filled, so an
                // empty list never overwrites the stored drive.
                if (Drives != null && Drives.Count>0 )
                {
                    Regedit.SetValue(DriveString, CurrentDrive);
                }
                Regedit.SetValue(MenuTypeString, (int)MenuType);
                Regedit.Close();
            }
        }

        /// <summary>
        /// Pages hold six chapters and use integer division: 13 chapters give 13/6+1 = 3 pages, and
        /// 12 chapters also give 3. ScrollOnePage with 60 s pages lasts 180 s; ScrollAllPages lasts
        /// 3 × 0.2 = 0.6 s. Unknown types last zero.
        /// </summary>
        public static TimeSpan MenuDuration(BDWriter.BDMenuType menuType, int chaptersCount, TimeSpan chapterDur)
        {
            switch (menuType)
            {
                case BDWriter.BDMenuType.ScrollOnePage:
                    {
                        return TimeSpan.FromSeconds(chapterDur.TotalSeconds * (chaptersCount / 6 + 1));
                    }
                case BDWriter.BDMenuType.ScrollAllPages:
                    {
                        double oneStaticPageDuration = 0.2;
                        int pagesCount = chaptersCount / 6 + 1;
                        return TimeSpan.FromSeconds(pagesCount * oneStaticPageDuration);
                    }
                case BDWriter.BDMenuType.NoMenu:
                    {
                        return TimeSpan.Zero;
                    }
            }

            return TimeSpan.Zero;
        }

        public override void FillDrives()
        {
            // The timing started here is ended on both return paths.
            var sw = Common.StatisticLog.LogTaskStart(StatisticKeys.FillDrives);

            Drives = new List<string>();

            if (_burner == null)
                _burner = DravotoBurner.CreateBurner();

            var drives = _burner.GetDevices(DravotoBurner.BurnProjectType.BluRay);

            // With no devices, Drives stays empty and DriveIndex keeps its old value.
            if (drives.Count()==0)
            {
                Common.StatisticLog.LogTaskEnd(sw);
                return;
            }

            if (string.IsNullOrEmpty(CurrentDrive))
                CurrentDrive = "";

            // With no usable stored drive and more than one device, the second device entry is
            // selected and passed to the burner.
            if (string.IsNullOrEmpty(CurrentDrive) || CurrentDrive.StartsWith("#"))
                if (drives.Count() > 1)
                {
                    base.CurrentDrive = drives[1];
                    _burner.FoxBurner.BurnDevice = CurrentDrive;
                }

            bool bDescover = false;

            for (short i = 0; i < drives.Count(); i++)
            {
                if (!drives[i].StartsWith("#"))
                {
                    Drives.Add(drives[i]);

                    // Matching is by prefix, and the last match wins. An empty CurrentDrive
                    // matches every drive. The DriveIndex setter then cuts CurrentDrive to the
                    // entry's first two characters.
                    if (drives[i].StartsWith(CurrentDrive))
                    {
                        DriveIndex = Drives.Count - 1;
                        bDescover = true;
                    }
                }
            }

            // With no match, the last listed drive is chosen.
            if (!bDescover)
                DriveIndex = Drives.Count - 1;

            Common.StatisticLog.LogTaskEnd(sw);
        }

        public override DiscQualities DiscQuality
        {
            get
            {
                switch (Quality)
                {
                    // TooSmall and any unknown value both map to CanNotWrite.
                    case BDWriter.BDQualityType.Good:
                        return DiscQualities.Good;
                    case BDWriter.BDQualityType.Econom:
                        return DiscQualities.Econom;
                    case BDWriter.BDQualityType.Bad:
                        return DiscQualities.Bad;
                    case BDWriter.BDQualityType.TooSmall:
                        return DiscQualities.CanNotWrite;
                    default:
                        return DiscQualities.CanNotWrite;
                }
            }
        }

        public static DiscQualities CalculateQuality(DiscSizes discSize, long autoSizeInBytes)
        {
            double totalSize = 0;
            // Sizes other than the two BD sizes leave the capacity at 0, so any positive size then
            // grades as CanNotWrite.
            switch (discSize)
            {
                case DiscSizes.BDStandard:
                    totalSize = StandardBDSize;
                    break;

                case DiscSizes.BDDoubleLayer:
                    totalSize = DoubleLayerBDSize;
                    break;
            }

            // The thresholds are 1×, 2× and 4× the capacity. For example, 30e9 bytes on a 24e9
            // disc gives 15e9 ≤ 24e9 and grades as Econom, while 100e9 bytes gives 25e9 > 24e9 and
            // grades as CanNotWrite.
            if (autoSizeInBytes <= totalSize)
                return DiscQualities.Good;

            if (autoSizeInBytes / 2d <= totalSize)
                return DiscQualities.Econom;

            if (autoSizeInBytes / 4d <= totalSize)
                return DiscQualities.Bad;

            return DiscQualities.CanNotWrite;
        }

        public static double MenuSize(BDWriter.BDMenuType menuType, int chapterCount)
        {
            // Audio and video bits per second are added and divided by 8: (256000 + 6000000) / 8 =
            // 782000 bytes per second. With one 60 s page this gives 46,920,000 bytes.
            double effectiveVideoBitrate = MenuAudioBitrate + MenuVideoBitrate;
            double bytesInSecond = effectiveVideoBitrate / 8;

            return bytesInSecond* MenuDuration(menuType, chapterCount, MenuPageDuration).TotalSeconds;
        }
            

        public override Preset LoadPreset()
        {
            _logger.Debug("LoadPreset function");

            // First() throws if the MP4 group has no presets.
            var preset = ConverterCommon.Models.Presets.PresetsByGroup("MP4").First();

            // The BD preset copies the MP4 preset and overrides the group name, sets the audio
            // codec to ac3_fixed, and caps the frame at 1920×1080.
            return new Preset(preset) {GroupName = "BD",Audio = {CodecSTR = "ac3_fixed"},Video = {FrameRect = {Width = {Max = 1920},Height = { Max = 1080}}}};
        }
    }
}
