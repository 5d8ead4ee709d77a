/*
 * Drives the cell-phone output settings form. Its preset list is filled from the ConvertSettings
 * presets. Every output-size property is forwarded to OutputFileSizeViewModel. ShowProperties
 * chooses the output file name from the track count and join mode, runs the format calculation and
 * navigates to the form. After NavigateTo returns, it restores an emptied output directory and
 * cancels the calculation. Changing PresetIndex refreshes file names, the format label and the
 * calculated properties, in that order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.Models.Tracks;
using ConverterCommon.ViewModels;
using MiddleChain.Pip;
using GAnalytics;
using Monetization.Wizards;
using Common;
using Common.Presets;
using Common.Tools;
using VideoConverter.Commands;
using VideoConverter.Presets;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.WizardsController;
using Analytics.Events.FVC;
using Analytics.Events.FVC.NewDesignRemoveBranding;
using Common.Services;
using Analytics;
using Toggling.Experiments;
using ConverterCommon.Models.ConversionEstimation;
using ConverterCommon.Tools;

namespace VideoConverter.ViewModels.SettingsViewModels
{
    public class CellPhonePropertiesViewModel : BaseCellPhoneHtml5PropertiesViewModel
    {
        public CellPhonePropertiesViewModel(FormatSettings settings,
            ConvertManager manager, IProgressViewModel progressViewModel, IRegedit regedit,
            IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
            AnalyticsCollectorBase presetrAnalyticsCollector,
            Action<RemoveBrandingPackPurchaseFormSource> installRemoveBrandingPackAction,
            IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager, WorkingProject workingProject, IOptions options,
            ILicenseManagers licenseManagers, ITempFolderManager tempFolderManager, 
            ConversionTimeEstimator conversionTimeEstimator,
            Action<Action> onRemoveBrandingCompletedAction,
            bool isFvcNewDesignRbExperimentEnabled,
            INavigator navigator, 
            IAnalytics analytics, 
            IAvailableExperimentsRegistry availableExperimentsRegistry)
            : base(settings, 
            manager, 
            progressViewModel, 
            regedit, 
            removeBrandingVisibilityProvider, 
            presetrAnalyticsCollector, 
            installRemoveBrandingPackAction, 
            urlTracksResolutionStatisticsManager, 
            workingProject, 
            options, 
            licenseManagers,
            tempFolderManager, 
            conversionTimeEstimator, 
            onRemoveBrandingCompletedAction,
            isFvcNewDesignRbExperimentEnabled,
            navigator, 
            analytics,
            availableExperimentsRegistry)
        {
            _isFvcNewDesignRbExperimentEnabled = isFvcNewDesignRbExperimentEnabled;

            // Position 0 is one-pass and position 1 is two-pass encoding, so list indexes follow
            // this order.
            PassEncodingCollection = new ObservableCollection<string>
            {
                MiroVia.WndLbl1PassEncoding, 
                MiroVia.WndLbl2PassEncoding
            };

            // Any presets already held in _presets are discarded and replaced with cell-phone
            // wrappers. The cast requires _settings to be a ConvertSettings.
            _presets.Clear();
            foreach (Preset preset in ((ConvertSettings)_settings).Presets)
            {
                _presets.Add(new CellPhonePresetViewModel(preset));
            }
        }

        public override string OutputFileSize
        {
            // Output-size values are not stored here; each one is read from or written to
            // OutputFileSizeViewModel.
            get { return OutputFileSizeViewModel.OutputFileSize; }
        }

        public override bool ConversionParametersLabelVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// Both preset overrides have empty bodies, so edit and create requests through this view
        /// model do nothing.
        /// </summary>
        protected override void EditPresetInternal()
        {
        }

        protected override void CreatePresetInternal()
        {
        }

        public bool CellPhoneConversionParametersLabelVisibility
        {
            // Mirrors the base label flag, which this class fixes at false.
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
                _analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent());
            }

            // Calculation state is initialised here and cancelled with
            // CancelCalculationOutputFormatProperties once NavigateTo returns.
            InitCalculationOutputFormatProperties();
            SettingsBase.RewriteExistenedFile = false;
            // Kept so that an output directory cleared while the form is open can be restored
            // afterwards.
            string oldOutputDirectory = FormatSettings.OutputDirectory;
            // With one track the name comes from that track's title, for example title "clip" with
            // an extension stored as "mp4" gives "clip.mp4". Reading Tracks[0] also requires at
            // least one track. Joined tracks use the join title, and a batch gets an empty name.
            if (Track.Tracks.Count <= 1)
            {
                FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            }
            else if (JoinSettings.Join)
            {
                FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + ((ConvertSettings)_settings).Preset.FormatFile.Extension;
            }
            else
            {
                FormatSettings.OutputFileName = "";
            }
            // The size correction factor is reset to 1 before recalculating, so an earlier
            // adjustment does not carry into this session.
            FormatSettings.CorrectnessFileSizeFactor = 1;
            CalculateOutputFormatProperties(true);
            // A stored index of -1 means no path was selected and is shown as the first entry.
            OutputPathSelectedIndex = (FormatSettings.OutputPathCurrentIndex == -1) ? 0 : FormatSettings.OutputPathCurrentIndex;
            OutputPathTextChangedManual = false;

            _analytics.HandleEvent(new FvcNewDesignRbShowPropertiesEvent(_isFvcNewDesignRbExperimentEnabled));

            _navigator.NavigateTo(this);

            if (FormatSettings.OutputDirectory == "")
            {
                FormatSettings.OutputDirectory = oldOutputDirectory;
            }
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
            get { return OutputFileSizeViewModel.SizeCollectionIndex; }
            set
            {
                OutputFileSizeViewModel.SizeCollectionIndex = value;
            }
        }

        public override int PresetIndex
        {
            get { return ((ConvertSettings)_settings).PresetIndex; }
            set
            {
                // An index of -1 is ignored and leaves the current preset in place.
                if (value == -1)
                    return;

                ((ConvertSettings)_settings).PresetIndex = value;
                
                OnPropertyChanged("PresetIndex");
                
                // Runs after the index is stored, because file names, the format label and the
                // calculation all read the newly selected preset.
                UpdateFilenames();
                UpdateFormatPropertiesLbl();
                CalculateOutputFormatProperties(true);
            }
        }
    }
}
