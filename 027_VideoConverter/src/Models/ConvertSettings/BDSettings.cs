/*
 * Holds Blu-ray disc output settings and the size and quality arithmetic used to fit converted
 * content onto a disc. The constructor sets the format and the default disc size, then restores
 * the menu type and drive from the registry. The same values are written back on process exit and
 * in the finalizer. FillDrives asks the burner for Blu-ray devices, drops entries beginning with
 * "#", and sets DriveIndex to the saved drive. CalculateQuality compares an estimated byte size
 * against the disc capacity, and MenuDuration and MenuSize estimate how much of that space the
 * menu takes.
 */
using System;
using Common.Tools;
using ConverterCommon.Models.ConvertSettings;
using System.Collections.Generic;
using NLog;
using Common.Presets;
using Common;
using ConverterCommon.DataConverters;
using VideoConverter.Models.ConvertSettings;
using ConverterCommon.Tools;
using ConverterCommon.Models;
using System.Linq;
using WelroTo;

namespace VideoConverter.Models.ConvertSettings
{
    public class BDSettings : DiscSettings, IBDSettings
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        public static long MenuChapterPeriod = 900000000;
        /// <summary>
        /// Capacities in bytes, read by CalculateQuality.
        /// </summary>
        public static double StandardBDSize = 24000000000d;
        public static double DoubleLayerBDSize = 48000000000d;

        public static TimeSpan MenuPageDuration { get { return TimeSpan.FromSeconds(60); } }
        /// <summary>
        /// Bits per second; MenuSize divides the summed bitrates by 8 to get bytes per second.
        /// </summary>
        public static int MenuAudioBitrate { get { return 256 * 1000; } }
        public static int MaxVideoBitrate { get { return 39000000; } }

        public override string OutputFileName
        {
            get
            {
                return _outputFileName;
            }
            set
            {
                // Null becomes an empty string, so the comparison below and later readers never
                // see null.
                if (value == null)
                    value = "";
                string oldFileName = _outputFileName;
                _outputFileName = value;
                // Only a real change of name clears the static SettingsBase.RewriteExistenedFile
                // flag; assigning the same name leaves it as it is.
                if(_outputFileName != oldFileName) { SettingsBase.RewriteExistenedFile = false; }
            }
        }

        public BDSettings( IOptions options) : base( options)
        {
            Format = "BD";
            DiscSize = DiscSizes.BDStandard;
            // Runs after the defaults above, so registry values override them; the ProcessExit
            // handler saves them back when the process ends.
            ReadFromRegistry();
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => WriteToRegistry();
        }

        ~BDSettings()
        {
            WriteToRegistry();
        }

        private void ReadFromRegistry()
        {
            using (IReadonlyRegistrySession rs = Regedit.OpenReadonlySession())
            {
                try
                {
                    // The stored integer is cast straight to the enum, with 0 when the value is
                    // absent; if reading throws, StillIllustration is used instead.
                    this.MenuType = (BDWriter.BDMenuType)rs.GetValue(MenuTypeString, 0);
                }                
                catch (Exception)
                {
                    this.MenuType = BDWriter.BDMenuType.StillIllustration;
                }
                CurrentDrive = rs.GetValue(DriveString, String.Empty);
            }

        }

        private void WriteToRegistry()
        {
            using (Common.Tools.IRegistrySession rs = Regedit.OpenSession())
            {
                // The drive is saved only when Drives holds at least one entry, but the menu type
                // is always saved.
                if (Drives != null && Drives.Count > 0)
                    rs.SetValue(DriveString, CurrentDrive);
                rs.SetValue(MenuTypeString, (int)this.MenuType);
            }
        }

        public static TimeSpan MenuDuration(BDWriter.BDMenuType menuType, int chaptersCount, TimeSpan chapterDur)
        {
            switch (menuType)
            {
                // One menu page per six chapters, rounded down, plus one; for example 13 chapters
                // at 60 s gives 13/6 + 1 = 3 pages, so 180 s, while AnimatedSlideSHow gives 3 ×
                // 0.2 = 0.6 s.
                case BDWriter.BDMenuType.StillIllustration: return TimeSpan.FromSeconds(chapterDur.TotalSeconds * (chaptersCount / 6 + 1));
                case BDWriter.BDMenuType.AnimatedSlideSHow: return TimeSpan.FromSeconds((chaptersCount / 6 + 1) * 0.2);
                case BDWriter.BDMenuType.NONE:
                    return TimeSpan.Zero;
                default:
                    return TimeSpan.Zero;
            }
        }

        public override void FillDrives()
        {
            Guid guid = StatisticLog.LogTaskStart(StatisticKeys.FillDrives);
            Drives = new List<string>();

            // The burner is created once and reused on later calls.
            if (_burner == null)
                _burner = DravotoBurner.CreateBurner();

            List<string> driveStrings = _burner.GetDevices(DravotoBurner.BurnProjectType.BluRay);

            // With no devices, Drives stays empty and DriveIndex is left unchanged.
            if (driveStrings.Count == 0)
            {
                StatisticLog.LogTaskEnd(guid);
                return;
            }

            if (string.IsNullOrEmpty(CurrentDrive))
                CurrentDrive = "";

            // When no usable drive is saved and more than one entry exists, the second entry
            // becomes the current drive and the burn device.
            if (string.IsNullOrEmpty(CurrentDrive) || CurrentDrive.StartsWith("#"))
                if (driveStrings.Count() > 1)
                {
                    CurrentDrive = driveStrings[1];
                    _burner.FoxBurner.BurnDevice = CurrentDrive;
                }                

            bool currDriveFound = false;
            for (short i = 0; i < driveStrings.Count(); ++i)
            {
                // Entries starting with "#" are skipped, so DriveIndex indexes Drives, not
                // driveStrings. An empty CurrentDrive matches every entry through StartsWith(""),
                // so the last one added wins.
                if (driveStrings[i].StartsWith("#"))
                    continue;
                Drives.Add(driveStrings[i]);

                // Check if drive letter matches, and save current index if does
                if (driveStrings[i].StartsWith(CurrentDrive))
                {
                    DriveIndex = Drives.Count - 1;
                    currDriveFound = true;
                }


            }
            // If Drives is empty because every entry was skipped, DriveIndex becomes -1.
            if (!currDriveFound)
                DriveIndex = Drives.Count - 1;
            StatisticLog.LogTaskEnd(guid);
        }

        public override DiscQualities DiscQuality
        {
            get
            {
                switch (Quality)
                {
                    case BDWriter.BDQualityType.Good:
                        return DiscQualities.Good;
                    case BDWriter.BDQualityType.Worse:
                        return DiscQualities.Econom;
                    case BDWriter.BDQualityType.Bad:
                        return DiscQualities.Bad;
                    case BDWriter.BDQualityType.NoQuality:
                        return DiscQualities.CanNotWrite;
                    default:
                        return DiscQualities.CanNotWrite;
                }
            }
        }

        public static DiscQualities CalculateQuality(DiscSizes discSize, long autoSizeInBytes)
        {
            // Any size other than the two Blu-ray sizes leaves the capacity at 0, so every
            // positive size gives CanNotWrite.
            double discCapacity = 0;
            switch (discSize)
            {
                case DiscSizes.BDStandard: discCapacity = StandardBDSize; break;
                case DiscSizes.BDDoubleLayer: discCapacity = DoubleLayerBDSize; break;
            }

            // A standard disc holds 24e9 bytes, so 30e9 gives Econom (15e9 fits), 60e9 gives Bad
            // (15e9 fits at a quarter), and anything above 96e9 gives CanNotWrite.
            if (autoSizeInBytes <= discCapacity)
                return DiscQualities.Good;
            if (autoSizeInBytes / 2d <= discCapacity)
                return DiscQualities.Econom;
            if (autoSizeInBytes / 4d <= discCapacity)
                return DiscQualities.Bad;
            return DiscQualities.CanNotWrite;
        }
        public static double MenuSize(BDWriter.BDMenuType menuType, int chapterCount)
        {
            // The duration uses 60-second pages; for example a still menu with 6 chapters has 2
            // pages, so 120 s at (256000 + MenuVideoBitrate) / 8 bytes per second.
            return ((MenuAudioBitrate + DiscSettings.MenuVideoBitrate) / 8d) * MenuDuration(menuType, chapterCount, MenuPageDuration).TotalSeconds;
        }

        public override Preset LoadPreset()
        {
            _logger.Debug("LoadPreset function");
            // Copies the first preset of the MP4 group, and First throws if that group is empty;
            // the copy is then given AC3 audio and a 1920×1080 frame limit.
            Preset preset = new Preset(ConverterCommon.Models.Presets.PresetsByGroup("MP4").First());
            preset.GroupName = "BD";
            preset.Audio.CodecSTR = "ac3_fixed";
            preset.Video.FrameRect.Width.Max = 1920;
            preset.Video.FrameRect.Height.Max = 1080;

            return preset;
        }
    }
}
