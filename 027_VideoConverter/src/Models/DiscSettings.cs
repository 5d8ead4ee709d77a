/*
 * Base for disc output settings. It keeps the output directory in the registry, along with the
 * selected drive and its index in the drive list, and defines the shared quality and size enums.
 * The directory is read in the constructor and written back whenever its value changes. Subclasses
 * supply OutputFileName and fill Drives; DriveIndex keeps CurrentDrive in step with that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using Common;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models
{
    public abstract class DiscSettings : SettingsBase, IDiscSettings
    {
        public const string OutputDVDDirectoryString = "OutputDVDDirectory";

        /// <summary>
        /// Subclasses create this lazily; BDSettings creates it in FillDrives.
        /// </summary>
        protected DravotoBurner _burner;

        private string _outputDVDDirectory;
        private string _currentDrive;
        private int _driveIndex;

        public string DiscName { get; set; }
        public BurnActionEnum BurnAction { get; set; }

        public string OutputDirectory
        {
            get { return _outputDVDDirectory; }
            set
            {
                // Returning early on an unchanged value keeps the overwrite flag and skips the
                // registry write.
                if (_outputDVDDirectory == value)
                    return;

                RewriteExistenedFile = false;
                _outputDVDDirectory = value;
                WriteToRegistry();
            }
        }

        public abstract string OutputFileName { get; set; }

        public string OutputPath
        {
            get { return Path.Combine(OutputDirectory, OutputFileName); }
        }

        public static int MenuVideoBitrate
        {
            get { return 6000000; }
        }

        public string CurrentDrive
        {
            get { return _currentDrive; }
            set { _currentDrive = value; }
        }

        public List<string> Drives { get; set; }

        public int DriveIndex
        {
            get { return _driveIndex; }
            set
            {
                // Before Drives is filled, any index is stored unchecked.
                if (Drives == null)
                {
                    _driveIndex = value;
                    return;
                }


                // An out-of-range index is silently ignored. A valid one sets CurrentDrive to the
                // entry's first two characters, so "E:\ BD-RE" becomes "E:".
                if (value >= 0 && value < Drives.Count)
                {
                    _currentDrive = Drives[value].Substring(0, 2);
                    _driveIndex = value;
                }
            }
        }

        public DiscSettings()
        {
            ReadFromRegistry();
            
        }


        void ReadFromRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(false);

                // A stored "OutputDirectory" value, or else the sample-video folder under My
                // Videos, serves as the default when OutputDVDDirectory is absent.
                var def=Regedit.GetValue("OutputDirectory", "");

                if (string.IsNullOrEmpty(def))
                {
                    def = Common.Regedit.SpecialFolder_MyVideos(Common.Regedit.SpecialFolder_SampleVideo);
                }

                _outputDVDDirectory = Regedit.GetValue(OutputDVDDirectoryString, def);

                Regedit.Close();
            }
        }

        void WriteToRegistry()
        {
            lock (Regedit)
            {
                Regedit.Open(true);
                Regedit.SetValue(OutputDVDDirectoryString, _outputDVDDirectory);
                Regedit.Close();
            }
        }

        public virtual void UpdateDiscFormats()
        { }

        public enum DiscQualities
        {
            Good,
            Econom,
            Bad,
            CanNotWrite,
            /// <summary>
            /// Perfect shares Good's value, so the two cannot be told apart when compared.
            /// </summary>
            Perfect = Good
        }

        public enum DiscSizes
        {
            DVDMini,
            DVDStandard,
            DVDDoubleLayer,
            BDStandard,
            BDDoubleLayer
        }

        /// <summary>
        /// BDSettings replaces this with a read-only mapping from its Quality.
        /// </summary>
        public virtual DiscQualities DiscQuality { get; set; }

        public virtual void FillDrives() { }
    }
}
