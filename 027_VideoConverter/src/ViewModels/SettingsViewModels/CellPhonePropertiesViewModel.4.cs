/*
 * Settings window for cell-phone output. It lists the format's presets as CellPhonePresetViewModel
 * wrappers, passes size-related properties through to OutputFileSizeViewModel, and recalculates
 * output properties when a preset is chosen. ShowProperties builds a default output file name from
 * the tracks, runs a calculation and shows the window. Afterwards it restores the output folder if
 * the window left it empty, then cancels the calculation. Preset editing and creation do nothing
 * here, and the conversion-parameters label stays hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Analytics;
using Analytics.Events.FVC;
using Common;
using Common.Presets;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ConverterCommon.Models;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using FM.Resources.LanguageLib;
using GAnalytics;
using Monetization.Payments;
using Monetization.Wizards;
using VideoConverter.Models.FileFormat.NotPartOfAutomaticSystem.Vcd;
using VideoConverter.Tools.VcdSize;
using VideoConverter.Tools.WorkingProject;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager,
                                            IConversionProgressUiService progressViewModel, IRegedit regedit,
                                            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
                                            AnalyticsCollectorBase presetrAnalyticsCollector,
                                            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
                                            ITempFolderManager tempFolderManager,
                                            ConversionTimeEstimator conversionTimeEstimator, INavigator navigator,
                                            IAnalytics analytics, ISellingWizardsManager sellingWizardsManager,
                                            ILicenseManager goldPackLicenseManager,
                                            IFileCountSurveyDetector fileCountSurveyDetector)
            : base(
                settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider,
                presetrAnalyticsCollector,
                urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager,
                conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector)
        {
            // Labels for one-pass and two-pass encoding, in that order.
            PassEncodingCollection = new ObservableCollection<string>{
                                                                         MiroVia.WndLbl1PassEncoding,
                                                                         MiroVia.WndLbl2PassEncoding
                                                                     };
            // Cleared first so the list ends up with exactly one wrapper per preset in the
            // settings.
            _presets.Clear();
            foreach (var preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }


        #region overrides
        public override string OutputFileSize
        {
            get
            {
                // This property and the size properties below read and write
                // OutputFileSizeViewModel rather than keeping their own state.
                return OutputFileSizeViewModel.OutputFileSize;
            }
        }

        public override bool ConversionParametersLabelVisibility
        {
            get
            {
                // Always false. CellPhoneConversionParametersLabelVisibility mirrors it, so the
                // label stays hidden for this format.
                return false;
            }
        }

        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            get
            {
                return ConversionParametersLabelVisibility;
            }
        }

        public bool HTML5ConversionParametersLabelVisibility
        {
            get
            {
                return false;
            }
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }

            // The calculation set up here is cancelled at the end of the method, after NavigateTo
            // returns.
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // Remembered so the folder can be restored if it is empty once the window has been
            // shown.
            string path = FormatSettings.OutputDirectory;
            // With one track or fewer the name comes from Tracks[0], so at least one track is
            // required. For example, a track titled Holiday with preset extension mp4 gives
            // Holiday.mp4. Several joined tracks take the join title, and several separate tracks
            // get an empty name.
            if (Track.Tracks.Count <= 1)
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
            else
                if (JoinSettings.Join)
                    FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." +
                                                    _settings.Preset.FormatFile.Extension;
                else FormatSettings.OutputFileName = "";
            // Reset to 1 before the calculation that follows.
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);
            // An index of -1 means no path has been chosen, so the first entry is selected.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            _navigator.NavigateTo(this);
            // An empty directory left after the window closes is replaced by the one saved before
            // it opened.
            if (FormatSettings.OutputDirectory == "")
                FormatSettings.OutputDirectory = path;
            CancelCalculationOutputFormatProperties();
        }

        public override long MaxSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MaxSizeInMBytes; }
        }

        public override long MinSizeInMBytes
        {
            get { return OutputFileSizeViewModel.MinSizeInMBytes; }
        }

        public override long EditedSizeInMBytes
        {
            get { return OutputFileSizeViewModel.EditedSizeInMBytes; }
            set { OutputFileSizeViewModel.EditedSizeInMBytes = value; }
        }

        public override int SizeCollectionIndex
        {
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set { OutputFileSizeViewModel.SizeCollectionIndex = value; }
        }

        public override int PresetIndex
        {
            get { return _settings.PresetIndex; }
            set
            {
                // A value of -1 is ignored, which keeps the stored preset when the bound list
                // reports no selection.
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    // After the index is stored, file names, the format label and output
                    // properties are refreshed from the new preset, in that order.
                    UpdateFilenames();
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }
        protected override void StartConvertWithAudioFeatureExecute()
        {
            base.StartConvertWithAudioFeatureExecute();
            // After the base behaviour runs, opens the selling wizard and tags it with the
            // start-with-audio source.
            _sellingWizardsManager.StartMegaPackEverywhereSellingWizard(MegaPackPurchaseFormSource.ChooseFormatStartConvertWithAudioFeature);
        }

        #endregion
    }
}
