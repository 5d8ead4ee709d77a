/*
 * Drives the cellphone output settings on the shared cellphone/HTML5 base. It wraps each settings
 * preset in a CellPhonePresetViewModel, passes the file-size properties through to
 * OutputFileSizeViewModel and turns preset editing and creation into no-ops. ShowProperties
 * chooses the output file name from the tracks and the join state, starts a format property
 * calculation and opens the view. Once NavigateTo returns, it restores the output directory if it
 * was cleared and cancels the calculation.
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
using GAnalytics;
using Monetization.Wizards;
using Toggling;
using VideoConverter.Models.DownloadURL;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings, ConvertManager manager, IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider, AnalyticsCollectorBase presetrAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, VideoConverter.Tools.WorkingProject.WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, IConversionTimeEstimator conversionTimeEstimator, INavigator navigator, Analytics.IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, ILicenseManager goldPackLicenseManager, IFileCountSurveyDetector fileCountSurveyDetector, IPrefixProvider prefixProvider, ILicenseValidator megaPackLicenseValidator)
            : base(settings, manager, progressViewModel, regedit, removeBrandingVisibilityProvider, presetrAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject, options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, goldPackLicenseManager, fileCountSurveyDetector, prefixProvider, megaPackLicenseValidator)
        {
            // The two encoding choices are listed with 1-pass first and 2-pass second.
            PassEncodingCollection = new ObservableCollection<string>
                {
                    MiroVia.WndLbl1PassEncoding,
                    MiroVia.WndLbl2PassEncoding
                };

            // The list is cleared first so it holds only CellPhonePresetViewModel wrappers, one
            // per settings preset, in settings order.
            _presets.Clear();
            foreach (Preset preset in _settings.Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        public override string OutputFileSize
        {
            get
            {
                return OutputFileSizeViewModel.OutputFileSize;
            }
        }

        /// <summary>
        /// Always false, and CellPhoneConversionParametersLabelVisibility returns this value, so
        /// that label is hidden as well.
        /// </summary>
        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Editing and creating presets do nothing for this format.
        /// </summary>
        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            get { return ConversionParametersLabelVisibility; }
        }

        public bool HTML5ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        public override void ShowProperties()
        {
            if (_removeBrandingVisibilityProvider.IsNeedToShow)
            {
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));
            }

            // The calculation is set up before the file name and size factor below are changed.
            base.InitCalculationOutputFormatProperties();

            SettingsBase.RewriteExistenedFile = false;

            // The directory is saved so it can be put back if it is empty when the view closes.
            string oldDir = FormatSettings.OutputDirectory;

            // A count of zero also enters this branch, where Tracks[0] then needs a track. For
            // example, a single track titled "Clip" with extension "mp4" gives "Clip.mp4".
            if (Track.Tracks.Count <= 1)
            {
                // With the toggle on, a single URLPlayListTrack gets an empty file name instead of
                // a title.
                if (Configuration.IsEnabled<FoundlingBuildConfigToggle>()
                    && Track.Tracks.LastOrDefault() is URLPlayListTrack)
                {
                    FormatSettings.OutputFileName = String.Empty;
                }
                else
                {
                    FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
                }
            }
            else
            {
                // Joined tracks take the join title; separate batch outputs get an empty name.
                if (JoinSettings.Join)
                {
                    FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + this._settings.Preset.FormatFile.Extension;
                }
                else
                {
                    FormatSettings.OutputFileName = "";
                }
            }

            // The size factor is reset to 1.0 before each calculation started from here.
            FormatSettings.CorrectnessFileSizeFactor = 1.0;

            CalculateOutputFormatProperties(true);

            // A stored index of -1 means no path was chosen and maps to the first entry.
            OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex == -1 ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;
            _navigator.NavigateTo(this);
            // If the directory is empty after the view closes, the value from before it opened is
            // restored.
            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldDir;
            }
            CancelCalculationOutputFormatProperties();
        }

        /// <summary>
        /// The size limits and edits below are read from and written to OutputFileSizeViewModel;
        /// nothing is held here.
        /// </summary>
        public override long MaxSizeInMBytes {
            get
            {
                return OutputFileSizeViewModel.MaxSizeInMBytes;
            }
        }

        public override long MinSizeInMBytes {
            get
            {
                return OutputFileSizeViewModel.MinSizeInMBytes;
            }
        }

        public override long EditedSizeInMBytes
        {
            get
            {
                return OutputFileSizeViewModel.EditedSizeInMBytes;
            }
            set
            {
                OutputFileSizeViewModel.EditedSizeInMBytes = value;
            }
        }

        public override int SizeCollectionIndex
        {
            get
            {
                return OutputFileSizeViewModel.SizeCollectionIndex;
            }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
            }
        }

        /// <summary>
        /// A value of -1 is ignored and leaves the preset as it is. Any other value stores the
        /// preset, notifies, refreshes the file names and format label, and recalculates the output
        /// properties.
        /// </summary>
        public override int PresetIndex
        {
            get
            {
                return _settings.PresetIndex;
            }

            set
            {
                if (value != -1)
                {
                    _settings.PresetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    UpdateFilenames();
                    UpdateFormatPropertiesLbl();
                    CalculateOutputFormatProperties(true);
                }
            }
        }
    }
}
