using System;
using System.Linq;
using System.Timers;
using System.Windows;
using Common;
using Common.Service;
using Common.Service.ServicingNotificationService;
using Common.Statistics;
using ConverterCommon.Models;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using ConverterCommon.ViewModels;
using GAnalytics;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using BDWriter;
using NLog;
using VideoConverter.Tools;
using VideoConverter.Views;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Output settings dialog for Blu-ray burning: disc size, menu type and the estimated video and
    /// audio properties.
    /// </summary>
    public class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        private const string BDVideoPropsString = "BDVideoProps";
        private const string BDAudioPropsString = "BDAudioProps";
        private const string BDPropertiesViewModelString = "BDPropertiesViewModel";

        #region Fields

        private static readonly string BDSize = string.Format(MiroVia.DVDStandard, "BD") + " (25 GB)";
        private static readonly string DlBDSize = string.Format(MiroVia.DVDDouble, "BD") + " (50 GB)";

        protected BDPropertiesView _bdProperties;
        private readonly BDSettings _settings;
        private readonly BDBurnManager _manager;
        private readonly OutputBDPropertiesCalc _outputBDPropertiesCalc;

        #endregion

        #region COnstructor

        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, Common.Regedit regedit,
                                     IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider)
            : base(cProp, manager, regedit, removeBrandingVisibilityProvider)
        {
            _settings = cProp;
            _manager = manager;
            // Registers this view model with the burn manager before the calculator and lists are
            // set up.
            _manager.ConvertPropertiesViewModel = this;

            _outputBDPropertiesCalc = new OutputBDPropertiesCalc(_settings,Track.Tracks);
            _outputBDPropertiesCalc.CalculationFinished += CalculationOutputBDPropertiesFinished;

            // The order of these entries must match the indices used by DiscLayerIndex: 0 is
            // single layer, 1 is double layer.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // The order must match MenuIndex: 0 motion, 1 text, 2 no menu.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);
        }

        #endregion

        #region Overrides

        protected override void Cancel()
        {
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = false;
                // Detaches the view model from the closed window before the reference is dropped.
                _bdProperties.DataContext = null;
                _bdProperties = null;
            }
        }

        #endregion

        #region Properties

        public override int DiscLayerIndex
        {
            get
            {
                switch (_settings.DiscSize)
                {
                    case BDSettings.DiscSizes.BDStandard:
                        return 0;
                    case BDSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                }

                // Any other disc size is shown as the single-layer entry.
                return 0;
            }

            set
            {
                switch (value)
                {
                    case 0:
                        // The estimate is recalculated only when the size actually changes, but
                        // the quality labels are refreshed on every set.
                        if (_settings.DiscSize != BDSettings.DiscSizes.BDStandard)
                        {
                            _settings.DiscSize = BDSettings.DiscSizes.BDStandard;
                            CalculateOutputBDProperties();
                        }
                        break;
                    case 1:
                        if (_settings.DiscSize != BDSettings.DiscSizes.BDDoubleLayer)
                        {
                            _settings.DiscSize = BDSettings.DiscSizes.BDDoubleLayer;
                            CalculateOutputBDProperties();
                        }
                        break;
                }
                OnPropertyChanged(DiscQualityExplanationString);
                OnPropertyChanged(DiscQualityColorString);
                OnPropertyChanged(DiscQualityTitleString);

                OnPropertyChanged(DVDCanNotWriteQualityVisibilityString);
                OnPropertyChanged(DVDGoodQualityVisibilityString);
                OnPropertyChanged(DVDBadQualityVisibilityString);
                OnPropertyChanged(DVDEconomQualityVisibilityString);
                OnPropertyChanged(ClockImageString);           
            }
        }

        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Text:
                        return 1;
                    case BDMenuType.NoMenu:
                        return 2;
                }

                return 0;
            }

            set
            {
                // Indices outside 0 to 2 leave the menu type unchanged.
                switch (value)
                {
                    case 0:
                        _settings.MenuType = BDMenuType.Motion;
                        break;
                    case 1:
                        _settings.MenuType = BDMenuType.Text;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.NoMenu;
                        break;
                }
            }
        }

        public string BDVideoProps
        {
            get { return _outputBDPropertiesCalc.VideoProperties; }
        }

        public string BDAudioProps
        {
            get { return _outputBDPropertiesCalc.AudioProperties; }
        }

        public bool BDSingleFile
        {
            // True only for exactly one track; zero tracks counts as a batch.
            get { return Track.Tracks.Count == 1; }
        }

        public bool BDBatchFiles
        {
            get { return !BDSingleFile; }
        }

        public override string DiscQualityExplanation
        {
            get
            {
                // While the estimate is still running, a placeholder explanation is shown instead
                // of a quality verdict.
                if (IsCalculatingFormatProperties)
                {
                    return MiroVia.WndLblBDQualityExtimationExplanation;
                }

                switch (_settings.DiscQuality)
                {
                    case BDSettings.DiscQualities.Good:
                        return MiroVia.BDOutputQualityExplanationGood;

                    case BDSettings.DiscQualities.Econom:
                        return MiroVia.BDOutputQualityExplanationStandard;

                    case BDSettings.DiscQualities.Bad:
                        return MiroVia.BDOutputQualityExplanationLow;

                    case BDSettings.DiscQualities.CanNotWrite:
                        return QuavaLia.BDTooLong;
                }
                // Any quality not listed above gets no explanation text.
                return string.Empty;
            }
        }

        public override string WindowTitle
        {
            get { return string.Format(QuavaLia.WndTitleOutputParameters, "Blu-ray"); }
        }

        public override string TitleLabel
        {
            get { return string.Format(MiroVia.WndLblDVDTitle, "Blu-ray"); }
        }

        public override string MenuLabel
        {
            get { return string.Format(MiroVia.WndLblDVDMenuType, "Blu-ray"); }
        }

        public override string DestinationLabel
        {
            get { return string.Format(MiroVia.WndLblChooseDVDAction, "Blu-ray"); }
        }

        public override bool IsDVD
        {
            get { return false; }
        }

        #endregion

        #region Method

        protected override void StartProcess()
        {
            SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline().Send(
                new RemoveBrandingEventHit("clicked_output_convert"));

            // The project is saved before the output path check, so it is saved even when starting
            // stops here.
            WorkingProject.SaveProject(null);

            if (!CheckOutputPath()) return;

            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            string discName = _settings.DiscName;
            // The disc name is written back only when unwanted symbols were found and removed.
            if (ConverterBase.ContainsUnwantedSymbols(ref discName))
                _settings.DiscName = discName;

            _settings.UpdateDiscFormats();

            // A failed burn start removes the temporary folder and skips statistics and closing
            // the dialog.
            if (!_manager.Burn())
            {
                Options.Instance.DeleteTempFolder();
                return;
            }

            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.ConversionFormat,
                                   SettingsBase.CurrentFormat);
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.BDDestination,
                                   _settings.BurnAction);
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.Join + "#BD",
                JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.TotalDuration + "#BD",
                                   ConverterCommon.Tools.StatisticKeys.StatisticTimeSpanToSeconds10(
                                       ConverterCommon.Models.ConvertSettings.SizeEstimator.TotalDuration));

            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.FilesCount + "#BD", Track.Tracks.Count);
            // Reads the first track, so at least one track must exist here.
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.TaskType,
                                   ConverterCommon.Tools.StatisticKeys.TrackToString(Track.Tracks[0]) +
                                   " TO BD");
            ConverterCommon.Tools.StatisticKeys.LogTracks();

            if (_bdProperties != null)
            {
                // Closes the dialog as accepted; the reference is dropped so a later Cancel does
                // nothing.
                _bdProperties.DialogResult = true;
                _bdProperties = null;
            }

            // Failing to keep the monitor awake is ignored and does not stop the burn.
            try
            {
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {
            }            
            Mediator.Instance.NotifyColleagues(ViewModelMessage.ContentConvertStartProcess, _manager);
            ProgressClosed(null);
        }

        public override void ShowProperties()
        {
            SalesPipelineCollectors.GetForRemoveBrandingSalesPipeline().Send(
                new RemoveBrandingEventHit("show_output_form"));
            
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigning the property to itself re-runs its setter so that dependent state is
            // refreshed for the newly listed drives.
            DriveIndex = DriveIndex;

            CalculateOutputBDProperties();

            _bdProperties = new BDPropertiesView { Owner = MainView._MainView, DataContext = this };
            
            // The burner handler is attached only while the modal dialog is open and removed after
            // it closes.
            _manager.AddHandlerBurner();
            var result = _bdProperties.ShowDialog();
            // The estimate timer is stopped only when the dialog was cancelled, not when it closed
            // through StartProcess.
            if (result.HasValue && !result.Value)
            {
                if (_outputFormatPropertiesTimer != null)
                {
                    _outputFormatPropertiesTimer.Stop();
                    _outputFormatPropertiesTimer = null;
                }
            }
            _manager.RemoveHandlerBurner();
        }

        public void CalculateOutputBDProperties()
        {
            bool notHasAudioAndVideo;
            _outputBDPropertiesCalc.CalculateProperties(out notHasAudioAndVideo);

            // When the calculation does not report missing audio and video, finishing is handled
            // now; otherwise only the labels are refreshed and the CalculationFinished event
            // completes the work.
            if (!notHasAudioAndVideo)
            {
                CalculationOutputBDPropertiesFinished();
                return;
            }

            OnPropertyChanged(BDVideoPropsString);
            OnPropertyChanged(BDAudioPropsString);

            OnPropertyChanged(DiscQualityColorString);
            OnPropertyChanged(DiscQualityExplanationString);
            OnPropertyChanged(DiscQualityTitleString);
            OnPropertyChanged(ClockImageString);   
        }

        void CalculationOutputBDPropertiesFinished()
        {
            _settings.OutputProperties = _outputBDPropertiesCalc.PropertiesString;

            OnPropertyChanged(DiscQualityColorString);
            OnPropertyChanged(DiscQualityExplanationString);
            OnPropertyChanged(DiscQualityTitleString);

            OnPropertyChanged(ClockImageString);
            OnPropertyChanged("IsCalculatingFormatProperties");

            OnPropertyChanged(BDVideoPropsString);
            OnPropertyChanged(BDAudioPropsString);

            // Clears the flag that StartProcess set while an estimate could still be running.
            _settings.IsCalculatingConvertSettings = false;
        }

        private void CancelCalculationBDProperties()
        {
            _outputBDPropertiesCalc.CancelCalculation();
        }

        public void Dispose()
        {
            WriteToRegistry();
            base.Dispose();
        }

        #endregion
    }
}
