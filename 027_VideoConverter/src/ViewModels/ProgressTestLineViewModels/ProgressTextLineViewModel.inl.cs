/*
 * Holds per-line state for an entry in the conversion progress list: an optional site thumbnail,
 * CUDA and DXVA tooltip text, and the Open command that plays a converted file. The first
 * constructor does the common setup. When the OpenFilesInPlayerSplitTest group is Enabled and the
 * format is none of Youtube, HTML5, DVD or BD, it also subscribes to the success event and keeps
 * the player and license managers. The second constructor runs the first and then builds
 * SiteImage. On success with no valid pack license, a dialog offers to open the file in the
 * player, falling back to OpenMediaFile. ProcessState changes refresh the command's can-execute
 * state.
 */
using Common;
using Common.DravotoDialogs;
using ConverterCommon.DataConverters;
using ConverterCommon.Models.Manager;
using AlvaLin;
using AlvaLin.DownloaderSites;
using Toggling;
using VideoConverter.Commands;
using VideoConverter.Models.ConvertSettings;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ConverterCommon.Enums;
using ConverterCommon.Models;
using ConverterCommon.Services;
using ConverterCommon.ViewModels;
using System.IO;
using Analytics;
using ConverterCommon.Models.Tracks;
using JetBrains.Annotations;
using NLog;
using SplitTesting;
using SplitTesting.Tests;
using VideoConverter.Tools;
using VideoConverter.Tools.LicenseManagers;
using MiroVia = VideoConverter.Properties.MiroVia;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public partial class ProgressTextLineViewModel : ProgressTextLineViewModelBase
    {
        public ProgressTextLineViewModel(
            [NotNull] string format,
            [NotNull] IOptions option,
            bool isSuperSpeedPackFormVisible,
            Func<bool> isBindingsEnabled,
            IAnalytics analytics,
            IDravotoPlayer dravotoPlayer,
            [NotNull] ILicenseManagers licenseManagers)
            : base(format, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics)
        {
            // Both technologies start as Unknown, which ConversionTechnologies skips, so there is
            // no tooltip text until a setter reports Enabled or Disabled.
            _useCUDA = TechnologyState.Unknown;
            _useDXVA = TechnologyState.Unknown;
            _option = option;

            // _dravotoPlayer and _licenseManagers are assigned only on this branch, and the
            // handlers that use them run only through the subscription made here.
            if (IsOpenFilesInPlayerExperimentPlayedOutAsEnabled() && IsAppropriateFormatForOpenFiles(format))
            {
                ChangeStateToSuccessEvent += OnChangeStateToSuccessEvent;
                _dravotoPlayer = dravotoPlayer;
                _licenseManagers = licenseManagers;
            }
        }


        public ProgressTextLineViewModel(
            [NotNull] string format,
             IOptions options,
            SiteID siteId,
            bool isSuperSpeedPackApplicable,
            Func<bool> isBindingsEnabled,
            IAnalytics analytics,
            IDravotoPlayer dravotoPlayer,
            ILicenseManagers licenseManagers)
            : this(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, dravotoPlayer, licenseManagers)
        {
            // The thumbnail is re-encoded as PNG into memory so that a WPF BitmapImage can be
            // built from the bytes.
            var bmp = new Bitmap(siteId.GetSiteThumbnail());
            var ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

            SiteImage = new BitmapImage();
            SiteImage.BeginInit();
            // StreamSource gets a new stream over a copy of the encoded bytes; BeginInit and
            // EndInit bracket the property sets so the image is created in one step.
            SiteImage.StreamSource = new MemoryStream(ms.ToArray());
            SiteImage.EndInit();
            
            _option = options;
        }

        static ProgressTextLineViewModel()
        {
            // One logger is shared by all instances and is created before the first instance
            // exists.
            _logger = LogManager.GetCurrentClassLogger();
        }

        private static bool IsOpenFilesInPlayerExperimentPlayedOutAsEnabled()
        {
            // WasAdded is checked first, so the group is only looked up for a registered test.
            return SplitTests.WasAdded<OpenFilesInPlayerSplitTest>() &&
                   SplitTests.GetSplitTestGroupFor<OpenFilesInPlayerSplitTest>() ==
                   OpenFilesInPlayerSplitTest.Groups.Enabled;
        }

        private static bool IsAppropriateFormatForOpenFiles(string format)
        {
            // The comparisons are exact and case-sensitive: "youtube" in lower case would count as
            // appropriate.
            return format != "Youtube" && format != "HTML5" && format != "DVD" && format != "BD";
        }

        [ShouldBeRemovedWithExperiment(typeof (OpenFilesInPlayerSplitTest))]
        private void OnChangeStateToSuccessEvent(object sender, ExtendedEventArgs e)
        {
            // The checks short-circuit: the first manager reporting a valid license returns early,
            // and later managers are not asked. Any one valid pack therefore suppresses the player
            // offer.
            if (_licenseManagers.GoldPackLicenseManager.EnsureLicenseIsValid() ||
                _licenseManagers.RemoveBrandingLicenseManager.EnsureLicenseIsValid() ||
                _licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() ||
                _licenseManagers.SuperSalePackLicenseManager.EnsureLicenseIsValid() ||
                _licenseManagers.SuperSpeedPackLicenseManager.EnsureLicenseIsValid() ||
                _licenseManagers.WebPackLicenseManager.EnsureLicenseIsValid())
            {
                return;
            }
            var dialog = new DravotoDialog(
                QuavaLia.PlayerWithRLLabel,
                "",
                DravotoDialogIcon.Information,
                () =>
                {
                    // FileName is read when the dialog button is used, not when the dialog is
                    // built.
                    OpenEditorAsPlayer(FileName);
                });
            // The notification event is sent even when NeedToShowPlayerAfterConversion is false
            // and no dialog appears.
            _analytics.HandleEvent(new Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents.ShowConversionCompleteNotificationEvent());

            if (NeedToShowPlayerAfterConversion)
            {
                // The dialog displays the file name and type from the event args, while its
                // callback opens this line's FileName.
                dialog.ShowRichDravotoDialog(e.FileName, e.Type, QuavaLia.PlayerWithRLButton);
            }
        }

        [ShouldBeRemovedWithExperiment(typeof (OpenFilesInPlayerSplitTest))]
        private void OpenEditorAsPlayer(string fileName)
        {
            // The "as" cast yields null for any track that is not a VideoTrack, and such files go
            // to OpenMediaFile instead of the player.
            var videoFile = VideoTrack.CreateVideoOrAudioTrack(fileName) as VideoTrack;
            if (videoFile != null)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.SplitTests.OpenFilesInPlayerEvents.ShowEditor());
                _dravotoPlayer.Open(videoFile);
            }

            else
            {
                OpenMediaFile();
            }
        }
        
        public bool SiteIdVisibility
        {
            // True only after the site constructor has built an image.
            get { return SiteImage != null; }
        }

        public override bool SuccessButtonVisibility
        {
            // The success button follows the same rule as OpenCommand's CanExecute.
            get { return CanOpen(); }
        }

        public override string FormatProperties
        {
            get
            {
                if (!SiteIdVisibility)
                {
                    return base.FormatProperties;
                }
                // A base text of "MP4, 720p" becomes "— MP4, 720p" when a site icon is shown
                // before it.
                return "— " + base.FormatProperties;
            }
            set { base.FormatProperties = value; }
        }

        public TechnologyState UseCUDA
        {
            set
            {
                _useCUDA = value;
                // Both technology setters notify ConversionTechnologies, because that text is
                // derived from the two states.
                OnPropertyChanged("ConversionTechnologies");
            }
            get { return _useCUDA; }
        }

        public TechnologyState UseDXVA
        {
            set
            {
                _useDXVA = value;
                OnPropertyChanged("ConversionTechnologies");
            }
            get { return _useDXVA; }
        }

        public string ConversionTechnologies
        {
            get
            {
                // With auto acceleration off, the tooltip is null whatever the two states are.
                if (!_option.AutoAcceleration)
                {
                    return null;
                }

                // Example: CUDA Enabled and DXVA Disabled gives the CUDA-on text, ", " and the
                // DXVA-off text. CUDA Unknown and DXVA Enabled gives only the DXVA text, with no
                // leading comma. Both Unknown gives null.
                string retVal = string.Empty;
                switch (UseCUDA)
                {
                    case TechnologyState.Enabled:
                        retVal += MiroVia.WndToolTipCUDAOn;
                        break;
                    case TechnologyState.Disabled:
                        retVal += MiroVia.WndToolTipCUDAOff;
                        break;
                }

                switch (UseDXVA)
                {
                    case TechnologyState.Enabled:
                        if (retVal != string.Empty) retVal += ", ";
                        retVal += MiroVia.WndToolTipDXVAOn;
                        break;
                    case TechnologyState.Disabled:
                        if (retVal != string.Empty) retVal += ", ";
                        retVal += MiroVia.WndToolTipDXVAOff;
                        break;
                }

                return retVal != string.Empty ? retVal : null;
            }
        }

        public override ProcessState ProcessState
        {
            set
            {
                base.ProcessState = value;
                // _openCommand is created lazily, so before OpenCommand is first read there is
                // nothing to notify.
                if (_openCommand != null)
                {
                    _openCommand.RaiseCanExecuteChanged();
                }
            }
            get { return base.ProcessState; }
        }

        public new ICommand OpenCommand
        {
            // "new" hides the base member of the same name; bindings against this type get this
            // command, whose CanExecute is CanOpen.
            get { return _openCommand ?? (_openCommand = new DelegateCommand(Open, CanOpen)); }
        }

        static bool IsIsoFile(string str)
        {
            // Null is rejected before GetExtension, and ToLower makes ".ISO" match as well.
            return str != null && Path.GetExtension(str).ToLower() == ".iso";
        }

        private bool CanOpen()
        {
            // Opening requires a converted line whose process succeeded, and excludes Youtube and
            // BD formats and ISO outputs.
            return State == LineState.Converted && ProcessState == ProcessState.Success && _format != "Youtube" &&
                   _format != "BD" && !IsIsoFile(FileName);
        }

        private void Open()
        {
            if (_analytics != null)
            {
                _analytics.HandleEvent(new Analytics.Events.FVC.PlayConvertedFileClickEvent(_format));
            }
            // A URL output goes straight to SafeOpenUri, skipping the file existence check.
            if (IsUrl(FileName))
            {
                SafeOpenUri(new Uri(FileName));
                return;
            }
            if (File.Exists(FileName))
            {
                try
                {
                    OpenMediaFile();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    _logger.Debug("File not opened. Win32Exception. No application is setted to this file type.");
                    OpenAsDialog.ShowDialog(FileName);
                }
                catch (Exception)
                {
                    _logger.Debug("Opening file error.");
                    DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextOpeningError);
                }
            }
            else
            {
                _logger.Debug("File not exist.");
                DravotoDialog.Show(QuavaLia.MsgTitleNoFile, QuavaLia.MsgTextNoFile);
            }
        }

        void OpenMediaFile()
        {
            var executible = ExecutableFinder.FindExecutable(FileName);
            // If the executable associated with the file has "MiroVia" or "DravotoVC" in its path,
            // the Open With dialog is shown instead.
            if (executible.Contains("MiroVia") || executible.Contains("DravotoVC"))
            {
                OpenWithDialog.ShowDialog(FileName);
                return;
            }
            else
            {
                // Explorer receives the path in quotes, so a path with spaces stays a single
                // argument.
                Process.Start(new ProcessStartInfo("Explorer")
                {
                    UseShellExecute = false,
                    Arguments = "\"" + FileName + "\""
                });
            }
        }
    }
}
