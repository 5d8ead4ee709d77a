using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using ConverterCommon.Models.Manager;
using FoxSDK;
using NLog;

namespace VideoConverter.Models
{
    /// <summary>
    /// The program's one disc burner over the burning SDK: it burns a DVD or Blu-ray folder to the
    /// chosen drive (or to an ISO image), erases and formats rewritable discs, and reads what disc is
    /// in the drive.
    /// </summary>
    public class DravotoBurner
    {
        public enum FormatDiscResult
        {
            OK,
            Cancel,
            Cannot,
            Error
        }

        public enum BurnProjectType
        {
            DVD,
            BluRay
        }

        public enum DiscState
        {
            NoDisc,
            Unavailable = NoDisc,
            Empty,
            FullR,
            FullRW,
            NeedFormat
        }

        public enum DiscType
        {
            None,
            NoMedia = None,
            DVD,
            BluRay
        }

        public const string ImageDevice = "#Image";

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private static DravotoBurner _this;

        private volatile int _progress;
        private volatile bool _cancelled;
        private bool _lastJobWasBurn;
        private bool _isISO;

        public delegate void ProcessFinishedHandler();

        public event ProcessFinishedHandler EraseFinished;
        public event ProcessFinishedHandler BurnFinished;

        /// <summary>
        /// Only one burner is ever created.
        /// </summary>
        public static DravotoBurner CreateBurner()
        {
            return _this ?? (_this = new DravotoBurner());
        }

        private DravotoBurner()
        {
            FoxBurner = new FoxSDK.Burner();
            if (!FoxBurner.Initialize("YOUR-FOXSDK-LICENSE-KEY", ASPIInterface.ASPI, true))
                _logger.Warn("Burner initialization: " + FoxBurner.GetLastError());
            FoxBurner.Language = "Default";
            FoxBurner.Options.TestBurn = false;
            FoxBurner.Options.PerformOPC = false;
            FoxBurner.Options.Joliet = true;
            FoxBurner.Options.RockRidge = false;
            FoxBurner.Options.EjectAfterBurn = true;
            FoxBurner.Options.CacheSize = 2 * (1024 * 1024);
            FoxBurner.Options.VerifyAfterBurn = false;
            FoxBurner.ProcessEvent += OnProcessEvent;
            FoxBurner.FinalizeEvent += OnFinalizeEvent;
            FoxBurner.JobDoneEvent += OnJobDoneEvent;
        }

        public FoxSDK.Burner FoxBurner { get; }

        public BurnProjectType ProjectType { get; private set; }

        public OperationState BurnState { get; private set; }

        public OperationState EraseState { get; private set; }

        public int Progress
        {
            get { return _progress; }
        }

        public DiscState CurrentDiscState { get; private set; }

        public DiscType CurrentDiscType { get; private set; }

        public DiscSettings.DiscSizes DiscSize { get; private set; }

        public string DiscProperties { get; set; }

        /// <summary>
        /// A Blu-ray burn (not an image) ends Completed and finalizes as Finished, as its manager reads them.
        /// </summary>
        private bool IsBluRayBurn
        {
            get { return ProjectType == BurnProjectType.BluRay && !_isISO; }
        }

        /// <summary>
        /// Burning devices for the project type: the image writer (ISO), then the optical drives.
        /// </summary>
        public List<string> GetDevices(BurnProjectType type)
        {
            var devices = new List<string> { ImageDevice };
            devices.AddRange(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.CDRom).Select(d => d.Name.TrimEnd('\\')));
            return devices;
        }

        /// <summary>
        /// Starts a new project for the drive, or for an ISO image at path when isISO.
        /// </summary>
        public void Init(BurnProjectType type, string path, bool isISO = false)
        {
            ProjectType = type;
            _isISO = isISO;
            FoxBurner.ClearAll();
            FoxBurner.CreateProject(type == BurnProjectType.BluRay ? FoxSDK.ProjectType.BluRay : FoxSDK.ProjectType.DVDV);
            FoxBurner.BurnDevice = isISO ? ImageDevice + path : path;
            BurnState = OperationState.NotStarted;
            EraseState = OperationState.NotStarted;
            _cancelled = false;
        }

        /// <summary>
        /// Burns the DVD folder (its VIDEO_TS, or the folder itself) or the Blu-ray folder with this
        /// volume label; BurnFinished follows.
        /// </summary>
        public void Burn(string folder, string volumeLabel)
        {
            _cancelled = false;
            _progress = 0;
            BurnState = OperationState.Working;
            string targetFolder = "\\";
            if (ProjectType == BurnProjectType.DVD)
            {
                folder = VideoTsFolder(folder);
                targetFolder = "\\VIDEO_TS";
            }
            if (!FoxBurner.AddDir(folder, targetFolder, "*", FoxSDK.FileAttributes.Normal | FoxSDK.FileAttributes.Hidden | FoxSDK.FileAttributes.ReadOnly
                | FoxSDK.FileAttributes.Archive | FoxSDK.FileAttributes.Offline | FoxSDK.FileAttributes.Temporary, true, SavePathOption.NoPath))
            {
                BurnState = OperationState.Error;
                BurnFinished?.Invoke();
                return;
            }
            FoxBurner.Options.VolumeLabel = volumeLabel;
            // The burn starts on the next tick of the caller's dispatcher, so Burn returns to the caller first; a
            // Cancel in between keeps it from starting.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            timer.Tick += StartBurning;
            timer.Start();
        }

        /// <summary>
        /// The VIDEO_TS folder given, or the one inside the folder given; "" when neither holds VIDEO_TS.IFO.
        /// </summary>
        private static string VideoTsFolder(string path)
        {
            if (File.Exists(Path.Combine(path, "VIDEO_TS.IFO")))
                return path;
            path = Path.Combine(path, "VIDEO_TS");
            return File.Exists(Path.Combine(path, "VIDEO_TS.IFO")) ? path : string.Empty;
        }

        public void Erase()
        {
            FoxBurner.EraseDoneEvent += OnEraseDoneEvent;
            _cancelled = false;
            _progress = 0;
            EraseState = OperationState.Working;
            FoxBurner.Erase(true, false);
        }

        /// <summary>
        /// A disc that needs formatting is formatted by a full erase.
        /// </summary>
        public FormatDiscResult FormatDisc()
        {
            FoxBurner.EraseDoneEvent += OnEraseDoneEvent;
            _cancelled = false;
            _progress = 0;
            EraseState = OperationState.Working;
            FoxBurner.Erase(false, false);
            return EraseState == OperationState.Finished ? FormatDiscResult.OK
                : EraseState == OperationState.Cancelled ? FormatDiscResult.Cancel : FormatDiscResult.Error;
        }

        public void Cancel()
        {
            if (BurnState == OperationState.Working || EraseState == OperationState.Working)
                FoxBurner.Abort();
            else
                BurnState = OperationState.Cancelled;
            _cancelled = true;
        }

        public bool LockMedium(bool lockValue)
        {
            return FoxBurner.LockMedium(lockValue);
        }

        /// <summary>
        /// Reads the disc in the drive: its kind, size, whether it is empty, and a name for it.
        /// </summary>
        public void CheckDiscProperties()
        {
            MediumInfo info = _isISO ? null : FoxBurner.GetMediumInfo();
            if (info == null)
            {
                CurrentDiscState = DiscState.NoDisc;
                CurrentDiscType = DiscType.None;
                return;
            }
            switch (info.TypeCode)
            {
                case MediumType.DVDPlusR:
                case MediumType.DVDPlusRW:
                case MediumType.DVDRam:
                case MediumType.DVDRWIncRestricted:
                case MediumType.DVDRWSeqRestricted:
                case MediumType.DVDRWovr:
                    CurrentDiscType = DiscType.DVD;
                    DiscSize = DiscSettings.DiscSizes.DVDStandard;
                    break;
                case MediumType.DVDPlusRDL:
                case MediumType.DVDPlusRWDL:
                case MediumType.DVDMinusRDL:
                    CurrentDiscType = DiscType.DVD;
                    DiscSize = DiscSettings.DiscSizes.DVDDoubleLayer;
                    break;
                case MediumType.BDR:
                    CurrentDiscType = DiscType.BluRay;
                    DiscSize = DiscSettings.DiscSizes.BDStandard;
                    break;
                case MediumType.BDRDL:
                    CurrentDiscType = DiscType.BluRay;
                    DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                    break;
                default:
                    CurrentDiscType = DiscType.None;
                    CurrentDiscState = DiscState.NoDisc;
                    return;
            }
            DiscProperties = info.TypeCode.ToString();
            if (info.UsedSize == 0)
                CurrentDiscState = DiscState.Empty;
            else if (info.TypeCode == MediumType.DVDPlusR || info.TypeCode == MediumType.DVDRam || info.TypeCode == MediumType.DVDPlusRDL
                     || info.TypeCode == MediumType.DVDMinusRDL || info.TypeCode == MediumType.BDR || info.TypeCode == MediumType.BDRDL)
                CurrentDiscState = DiscState.FullR;
            else
                CurrentDiscState = DiscState.FullRW;
        }

        private void StartBurning(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            if (_cancelled)
            {
                BurnState = OperationState.Cancelled;
                BurnFinished?.Invoke();
                return;
            }
            _progress = 0;
            FoxBurner.BurnDoneEvent += OnBurnDoneEvent;
            if (!FoxBurner.Prepare() || !FoxBurner.Burn())
                BurnState = OperationState.Error;
        }

        private void OnProcessEvent(object sender, ProcessEventArgs e)
        {
            _progress = Math.Max(_progress, (int)e.m_fPercent);
        }

        /// <summary>
        /// Finalizing is the burn's Paused phase (a Blu-ray burn's Finished); its progress starts again from 0.
        /// </summary>
        private void OnFinalizeEvent(object sender, EventArgs e)
        {
            BurnState = IsBluRayBurn ? OperationState.Finished : OperationState.Paused;
            _progress = 0;
        }

        private void OnBurnDoneEvent(object sender, BurnDoneEventArgs e)
        {
            FoxBurner.BurnDoneEvent -= OnBurnDoneEvent;
            _lastJobWasBurn = true;
            if (_cancelled)
            {
                BurnState = OperationState.Cancelled;
                return;
            }
            if (e.m_strError.Length > 0)
                _logger.Warn("Burn: " + e.m_strError);
            BurnState = e.m_strError.Length > 0 ? OperationState.Error : IsBluRayBurn ? OperationState.Completed : OperationState.Finished;
            _progress = 100;
        }

        private void OnEraseDoneEvent(object sender, EraseDoneEventArgs e)
        {
            FoxBurner.EraseDoneEvent -= OnEraseDoneEvent;
            _lastJobWasBurn = false;
            if (_cancelled)
            {
                EraseState = OperationState.Cancelled;
                return;
            }
            if (e.m_strError.Length > 0)
                _logger.Warn("Erase: " + e.m_strError);
            EraseState = e.m_strError.Length > 0 ? OperationState.Error : OperationState.Finished;
            _progress = 100;
        }

        private void OnJobDoneEvent(object sender, EventArgs e)
        {
            if (_lastJobWasBurn)
                BurnFinished?.Invoke();
            else
                EraseFinished?.Invoke();
        }
    }
}
