/*
 * Backs the Blu-ray output settings dialog. It maps the dialog's list indices to the disc size and
 * menu type stored in the shared BDSettings. It runs an OutputBDPropertiesCalc over the current
 * track list to get the video and audio property text and the quality state, and it starts the
 * burn through the BDBurnManager. ShowProperties gets drives and the destination ready, starts a
 * calculation, then shows the view modally; the burner handlers stay attached only while the view
 * is open. When a calculation completes, the result string is copied into the settings and the
 * quality and property bindings are refreshed. StartProcess saves, validates, burns, logs
 * statistics, closes the dialog and passes the manager to the progress form.
 */
using System;
using System.Drawing;
using System.Windows;
using BDWriter;
using Common;
using ConverterCommon.Models;
using ConverterCommon.Tools;
using ConverterCommon.Tools.Mediator;
using VideoConverter.Models;
using VideoConverter.Properties;
using VideoConverter.Tools;
using VideoConverter.Views;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;

namespace VideoConverter.ViewModels
{
    public class BDPropertiesViewModel : BurnPropertiesViewModel
    {
        /// <summary>
        /// Names passed to OnPropertyChanged must match the public properties BDVideoProps and
        /// BDAudioProps exactly, or the bound labels will not refresh.
        /// </summary>
        private const string BDVideoPropsString = "BDVideoProps";
        private const string BDAudioPropsString = "BDAudioProps";
        private const string BDPropertiesViewModelString = "BDPropertiesViewModel";

        protected BDPropertiesView _bdProperties;
        private readonly BDSettings _settings;
        private readonly BDBurnManager _manager;
        private readonly OutputBDPropertiesCalc _outputBDPropertiesCalc;

        /// <summary>
        /// Labels for the two disc-layer choices; the order in which the constructor adds them to
        /// DiscLayers is what DiscLayerIndex maps 0 and 1 to.
        /// </summary>
        private static readonly string BDSize = string.Concat(String.Format(MiroVia.DVDStandard, ("BD")), " (25 GB)");
        private static readonly string DlBDSize = string.Concat(String.Format(MiroVia.DVDDouble, ("BD")), " (50 GB)");
        /// <summary>
        /// Registers itself as the manager's ConvertPropertiesViewModel and builds the calculator
        /// over the static Track.Tracks list, so the calculation always sees the tracks currently
        /// loaded.
        /// </summary>
        public BDPropertiesViewModel(BDSettings cProp, BDBurnManager manager, Regedit regedit)
            : base(cProp, manager, regedit)
        {
            _settings = cProp;
            _manager = manager;
            _manager.ConvertPropertiesViewModel = this;

            _outputBDPropertiesCalc = new OutputBDPropertiesCalc(_settings, ConverterCommon.Models.Track.Tracks);
            // Every completed calculation is routed back to CalculationOutputBDPropertiesFinished,
            // which copies the result into the settings.
            _outputBDPropertiesCalc.CalculationFinished += CalculationOutputBDPropertiesFinished;
           
            // Order matters: index 0 is the standard 25 GB disc and index 1 the double-layer disc,
            // matching DiscLayerIndex.
            DiscLayers.Add(BDSize);
            DiscLayers.Add(DlBDSize);

            // Order matches MenuIndex: 0 is Motion, 1 is Static (the text menu), 2 is None.
            Menus.Add(MiroVia.DVDMenuMotion);
            Menus.Add(MiroVia.DVDMenuText);
            Menus.Add(MiroVia.DVDMenuNo);

        }

        /// <summary>
        /// Closing with DialogResult false also detaches the DataContext and drops the reference;
        /// if no dialog is open, nothing happens.
        /// </summary>
        protected override void Cancel()
        {
            if (_bdProperties != null)
            {
                _bdProperties.DialogResult = false;
                _bdProperties.DataContext = null;
                _bdProperties = null;
            }
        }

        /// <summary>
        /// Any disc size other than the two BD sizes reads as index 0.
        /// </summary>
        public override int DiscLayerIndex
        {
            get
            {
                switch (_settings.DiscSize)
                {
                    case DiscSettings.DiscSizes.BDStandard:
                        return 0;
                    case DiscSettings.DiscSizes.BDDoubleLayer:
                        return 1;
                }
                return 0;
            }
            set
            {
                // Recalculates only when the size really changes; indices other than 0 and 1 leave
                // the settings as they are.
                switch (value)
                {
                    case 0:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDStandard)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDStandard;
                            CalculateOutputBDProperties();
                        }
                        break;
                    case 1:
                        if (_settings.DiscSize != DiscSettings.DiscSizes.BDDoubleLayer)
                        {
                            _settings.DiscSize = DiscSettings.DiscSizes.BDDoubleLayer;
                            CalculateOutputBDProperties();
                        }
                        break;
                }
                // These notifications fire on every set, even when the size did not change, so the
                // quality labels always re-read their state.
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
        /// <summary>
        /// Unknown menu types read as 0; unknown indices are ignored on set. No change notification
        /// is raised here.
        /// </summary>
        public int MenuIndex
        {
            get
            {
                switch (_settings.MenuType)
                {
                    case BDMenuType.Motion:
                        return 0;
                    case BDMenuType.Static:
                        return 1;
                    case BDMenuType.None:
                        return 2;
                }
                return 0;
            }
            set
            {
                switch (value)
                {
                    case 0:
                        _settings.MenuType = BDMenuType.Motion;
                        break;
                    case 1:
                        _settings.MenuType = BDMenuType.Static;
                        break;
                    case 2:
                        _settings.MenuType = BDMenuType.None;
                        break;
                }
            }
        }
        public string BDVideoProps { get { return _outputBDPropertiesCalc.VideoProperties; }}
        public string BDAudioProps { get { return _outputBDPropertiesCalc.AudioProperties; } }
        /// <summary>
        /// True only with exactly one track; BDBatchFiles is its negation, so an empty track list
        /// counts as batch.
        /// </summary>
        public bool BDSingleFile
        {
            get { return ConverterCommon.Models.Track.Tracks.Count == 1; }
        }
        public bool BDBatchFiles
        {
            get
            {
                return !BDSingleFile;
            }
        }

        public override string DiscQualityExplanation
        {
            get
            {
                // While an estimate is still running, a generic estimation text replaces the
                // quality-specific one; unknown qualities give an empty string.
                if (IsCalculatingFormatProperties)
                {
                    return MiroVia.WndLblBDQualityExtimationExplanation;
                }
                switch (_settings.DiscQuality)
                {
                    case DiscSettings.DiscQualities.Good:
                        return MiroVia.BDOutputQualityExplanationGood;
                    case DiscSettings.DiscQualities.Econom:
                        return MiroVia.BDOutputQualityExplanationStandard;
                    case DiscSettings.DiscQualities.Bad:
                        return MiroVia.BDOutputQualityExplanationLow;
                    case DiscSettings.DiscQualities.CanNotWrite:
                        return QuavaLia.BDTooLong;

                    default:
                        return String.Empty;
                }
            }
        }
        public override string WindowTitle
        {
            get
            {
                return String.Format(QuavaLia.WndTitleOutputParameters, ("Blu-ray"));
            }
        }
        public override string TitleLabel
        {
            get
            {
                return String.Format(MiroVia.WndLblDVDTitle, ("Blu-ray"));
            }
        }
        public override string MenuLabel
        {
            get
            {
                return String.Format(MiroVia.WndLblDVDMenuType, ("Blu-ray"));
            }
        }
        public override string DestinationLabel
        {
            get
            {
                return String.Format(MiroVia.WndLblChooseDVDAction, ("Blu-ray"));
            }
        }
        public override bool IsDVD
        {
            get
            {
                return false;
            }
        }

        protected override void StartProcess()
        {
            // The project is saved first. If the output path check fails, the method returns with
            // the dialog still open.
            WorkingProject.SaveProject();

            if (!CheckOutputPath())
            {
                return;
            }
            // Records whether the property estimate is still running, so the burn settings know
            // the output figures may not be final.
            _settings.IsCalculatingConvertSettings = IsCalculatingFormatProperties;

            String discName = _settings.DiscName;
            
            // The name is passed by ref and written back only when unwanted symbols were found,
            // presumably in an altered form.
            if (ConverterBase.ContainsUnwantedSymbols(ref discName))
            {
                _settings.DiscName = discName;
            }
            // Disc formats are refreshed from the current settings before Burn reads them.
            _settings.UpdateDiscFormats();
            // If the burn fails to start, the temp folder is removed and the dialog stays open.
            if (!_manager.Burn())
            {
                Options.Instance.DeleteTempFolder();
                return;
            }
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.ConversionFormat, SettingsBase.CurrentFormat);
            StatisticLog.LogValues(VideoConverter.Tools.StatisticKeys.BDDestination, _settings.BurnAction);
            StatisticLog.LogValues(String.Concat(ConverterCommon.Tools.StatisticKeys.Join, "#BD"), JoinSettings.Join ? JoinSettings.StatisticJoinWay : "Batch");
            StatisticLog.LogValues(String.Concat(ConverterCommon.Tools.StatisticKeys.TotalDuration, "#BD"), ConverterCommon.Tools.StatisticKeys.StatisticTimeSpanToSeconds10(SettingsBase.TotalDuration));
            StatisticLog.LogValues(String.Concat(ConverterCommon.Tools.StatisticKeys.FilesCount, "#BD"), ConverterCommon.Models.Track.Tracks.Count);
            // Indexes the first track, so at least one track must exist by this point.
            StatisticLog.LogValues(ConverterCommon.Tools.StatisticKeys.TaskType, ConverterCommon.Tools.StatisticKeys.TrackToString(ConverterCommon.Models.Track.Tracks[0]) + " TO BD");
            ConverterCommon.Tools.StatisticKeys.LogTracks();

            if (_bdProperties != null)
            {
                // Setting DialogResult to true closes the modal view, which lets ShowDialog in
                // ShowProperties return.
                _bdProperties.DialogResult = true;
                _bdProperties = null;
            }
            try
            {
                // A failure to block monitor power-down is swallowed so that it cannot abort a
                // burn that has already started.
                PreventSleep.PreventMonitorPowerdown();
            }
            catch (Exception)
            {}
            
            Mediator.Instance.NotifyColleagues(ViewModelMessage.AddProgressForm, _manager);

            ProgressClosed(null);
        }

        public override void ShowProperties()
        {
            // Resets the overwrite flag each time the dialog opens, then fills drives and the
            // destination action before binding.
            SettingsBase.RewriteExistenedFile = false;
            InitDrives();
            SetActionByDestinationType();
            // Assigning the property to itself runs its setter with the current value, so the
            // setter's side effects take effect now.
            DriveIndex = DriveIndex;

     
            // The calculation starts before the view exists, so results may already be available
            // when bindings first read them.
            CalculateOutputBDProperties();
            _bdProperties = new BDPropertiesView
            {
                Owner = MainView._MainView,
                DataContext = this
            };
            
            // Burner handlers are attached only for the lifetime of the modal dialog and removed
            // once ShowDialog returns.
            _manager.AddHandlerBurner();
            // The estimation timer is stopped only when the dialog ends with false, such as on
            // cancel; after a successful start it is left alone.
            if (_bdProperties.ShowDialog() == false)
                if (_outputFormatPropertiesTimer != null)
                {
                    _outputFormatPropertiesTimer.Stop();
                    _outputFormatPropertiesTimer = null;
                }
            
            _manager.RemoveHandlerBurner();
        }

        /// <summary>
        /// When the calculator reports a change, the bindings are refreshed now and the finish
        /// handler runs later through CalculationFinished. When nothing changed, the finish handler
        /// is called directly so the stored result is still pushed to the settings.
        /// </summary>
        public void CalculateOutputBDProperties()
        {
            bool isChanged;
            _outputBDPropertiesCalc.CalculateProperties(out isChanged);
            if (isChanged)
            {
                OnPropertyChanged(BDVideoPropsString);
                OnPropertyChanged(BDAudioPropsString);
                OnPropertyChanged(DiscQualityColorString);
                OnPropertyChanged(DiscQualityExplanationString);
                OnPropertyChanged(DiscQualityTitleString);
                OnPropertyChanged(ClockImageString);
            }
            else
            {
                CalculationOutputBDPropertiesFinished();
            }
        }
        private void CalculationOutputBDPropertiesFinished()
        {

            // The full result string goes into the settings before the flags are cleared, so
            // anything that reads OutputProperties later sees this calculation.
            _settings.OutputProperties = _outputBDPropertiesCalc.PropertiesString;

            OnPropertyChanged(DiscQualityColorString);
            OnPropertyChanged(DiscQualityExplanationString);
            OnPropertyChanged(DiscQualityTitleString);
            OnPropertyChanged(ClockImageString);
            OnPropertyChanged("IsCalculatingFormatProperties");
            OnPropertyChanged(BDVideoPropsString);
            OnPropertyChanged(BDAudioPropsString);
            // Cleared last, after all bindings have been notified.
            _settings.IsCalculatingConvertSettings = false;
        }

        private void CancelCalculationBDProperties()
        {
            _outputBDPropertiesCalc.CancelCalculation();
        }

        public void Dispose()
        {
            // Settings are written to the registry before the base class disposes.
            WriteToRegistry();
            base.Dispose();
        }
    }
}
