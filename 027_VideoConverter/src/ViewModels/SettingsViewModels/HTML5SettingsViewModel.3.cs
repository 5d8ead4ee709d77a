/*
 * Runs the HTML5 output settings screen. Several output presets ("groups") can be chosen, so size
 * figures are stored per group and shown multiplied by the number of chosen groups. The output
 * path is either the selected entry of OutputPathCollection or text typed by hand, and
 * OutputPathCurrent and OutputPathTextChangedManual set each other to keep the text and
 * FormatSettings.OutputDirectory in step. ShowProperties prepares file name and path state,
 * navigates to this screen, then restores state once navigation returns. StartProcess checks that
 * a preset is chosen before conversion starts, and Browse adds folders to a path list capped at
 * five.
 */
using System;
using ConverterCommon.Models.Manager;
using Common.Tools;
using System.Windows.Input;
using Common.Commands;
using Common.DravotoDialogs;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Models;
using ConverterCommon.Services;
using Analytics;
using Analytics.Events.FVC;
using FMConverter.Models.FormatProperties.OutpurHTML5;
using Monetization.Wizards;
using System.Windows.Forms;
using Common;
using System.IO;

using Common.Tools.Exceptions;

using ConverterCommon.Models.RemoveBranding;
using ConverterCommon.ViewModels;
using WelroTo;
using GAnalytics;
using Monetization.NoVideo;
using Common.Services;
using System.Linq;
using Common.VideoConvertSettingsViewModels;
using VideoConverter.Models.ConvertSettings;
using VideoConverter.Models.Manager;
using VideoConverter.Tools.Themes;
using VideoConverter.Tools.WorkingProject;
using VideoConverter.ViewModels.Packs;

namespace VideoConverter.ViewModels.SettingsViewModels
{
	public partial class HTML5SettingsViewModel : BaseCellPhoneHtml5PropertiesViewModel
	{
		public ICommand OkLimitFileSizeCommand
		{
			get
			{
				// The command is created on first access and the same instance is returned after
				// that.
				return _okLimitFileSizeCommand ?? (_okLimitFileSizeCommand = new DelegateCommand(OkLimitFileSize));
			}
		}

		public override int PresetIndex
		{
			get
			{
				return _settings.PresetIndex;
			}
			set
			{
				// An index of -1 is ignored and the stored preset is kept. A valid index updates
				// the label and recalculates the output properties.
				if (value == -1)
					return;
				_settings.PresetIndex = value;
				OnPropertyChanged("PresetIndex");
				UpdateFormatPropertiesLbl();
				CalculateOutputFormatProperties(true);
			}
		}

		public override string Title
		{
			get
			{
				return string.Format(QuavaLia.WndTitleOutputParameters, "HTML5");
			}
		}

		public override bool ConversionParametersLabelVisibility
		{
			get
			{
				return true;
			}
		}

		public bool HTML5ConversionParametersLabelVisibility
		{
			get
			{
				// Follows the base flag, which this class overrides to true, while the cell phone
				// flag is fixed to false.
				return ConversionParametersLabelVisibility;
			}
		}

		public bool CellPhoneConversionParametersLabelVisibility
		{
			get
			{
				return false;
			}
		}

		public override string OutputFileSize
		{
			get
			{
				// The per-group size is multiplied by the count of chosen groups, with a floor of
				// 1. For example, 12 MB with 3 groups chosen shows "36 Mb", and with no group
				// chosen it shows "1 Mb".
				return Math.Max(1, (OutputFileSizeViewModel.SizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value1 => (value1 ? 1 : 0)))) + " Mb";
			}
		}

		public override long EditedSizeInMBytes
		{
			// With no group chosen this getter returns 0, because only the setter guards the count
			// with Math.Max.
			get { return OutputFileSizeViewModel.EditedSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value1 => (value1 ? 1 : 0)); }
			set
			{
				// The total typed by the user is split evenly across chosen groups with integer
				// division, so 100 over 3 groups stores 33 each and reads back as 99. With no
				// group chosen the whole value is stored as if one group were chosen.
				OutputFileSizeViewModel.EditedSizeInMBytes = value/Math.Max(1, _settings.IsGroupChosen.Values.ToList().Sum(value1 => (value1 ? 1 : 0)));
			}
		}

		public override long MaxSizeInMBytes
		{
			// Max and min limits are scaled by the chosen-group count in the same way, so both are
			// 0 when no group is chosen.
			get { return OutputFileSizeViewModel.MaxSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value => (value ? 1 : 0)); }
		}

		public override long MinSizeInMBytes
		{
			get
			{
				return OutputFileSizeViewModel.MinSizeInMBytes*_settings.IsGroupChosen.Values.ToList().Sum(value => (value ? 1 : 0));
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
				// EditedSizeInMBytes is raised because it is derived from the size view model this
				// index changes.
				OnPropertyChanged("EditedSizeInMBytes");
			}
		}

		public string ThreeFormatsToolTip
		{
			get
			{
				// Several tracks converted separately get the "Much" tooltip, and a single track
				// or a join gets the "Single" one.
				if (Track.Tracks.Count > 1 && !ConvertSettings.JoinSettings.Join)
					return MiroVia.WndToolTipHTML5Much;
				else
					return MiroVia.WndToolTipHTML5Single;
			}
		}


		public override string OutputPathCurrent
		{
			get
			{
				// Typed text, when present, takes priority over the display path of the selected
				// collection entry.
				if (!string.IsNullOrWhiteSpace(_outputPathcurrent))
					return _outputPathcurrent;
				else
					return OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
			}
			set
			{
				// Blank input reverts to the selected entry's display path through this same
				// setter and leaves manual mode.
				if (string.IsNullOrWhiteSpace(value))
				{
					OutputPathCurrent = OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
					OutputPathTextChangedManual = false;
					return;
				}
				_outputPathcurrent = value;
				if (OutputPathTextChangedManual)
				{
					// Typed text equal to another entry's directory selects that entry instead of
					// being stored as a custom directory. A match on the already selected index
					// falls through.
					for (int i = 0; i < OutputPathCollection.Count; i++)
					{
						if (OutputPathCollection[i].Directory.Equals(value) && OutputPathSelectedIndex != i)
						{
							OutputPathSelectedIndex = i;
							OnPropertyChanged("OutputPathSelectedIndex");
							OnPropertyChanged("OutputPathCollection");
							return;
						}
					}

					// Path.GetFullPath throws on text that is not a valid path. The exception is
					// swallowed, so OutputDirectory keeps its last value while the box shows what
					// was typed.
					try
					{
						FormatSettings.OutputDirectory = Path.GetFullPath(value);
					}
					catch
					{
						//userio pishet ne put
					}
				}
				else
				{
					// Outside manual mode the directory always comes from the selected collection
					// entry.
					FormatSettings.OutputDirectory = OutputPathCollection[OutputPathSelectedIndex].Directory;
				}
				OnPropertyChanged("OutputPathCurrent");
				if (OutputPathTextChangedManual)
					OutputPathTextChangedManual = true;
			}
		}

		public override bool OutputPathTextChangedManual
		{
			get
			{
				return _outputPathTextChangedManual;
			}
			set
			{
				// Only a real change acts. It rewrites OutputPathCurrent: entering manual mode
				// shows the directory of the selected entry's file path, and leaving it shows the
				// display path.
				if (_outputPathTextChangedManual != value)
				{
					_outputPathTextChangedManual = value;
					OutputPathCurrent = value ? Path.GetDirectoryName(OutputPathCollection[OutputPathSelectedIndex].FilePath) : OutputPathCollection[OutputPathSelectedIndex].DisplayFilePath;
					OnPropertyChanged("OutputPathTextChangedManual");
				}
			}
		}

		public HTML5SettingsViewModel(HTML5Settings settings, HTML5Manager manager,
		IConversionProgressUiService progressViewModel, IRegedit regedit, IRemoveBrandingVisibilityProvider removeBrandingVisibilityProvider,
			GAnalytics.AnalyticsCollectorBase presetAnalyticsCollector, IUrlTracksResolutionStatisticsManager urlTracksResolutionStatisticsManager,
			WorkingProject workingProject, IOptions options, ITempFolderManager tempFolderManager, ConverterCommon.Models.ConversionEstimation.ConversionTimeEstimator conversionTimeEstimator,
			INavigator navigator, IAnalytics analytics, ISellingWizardsManager sellingWizardsManager, IDravotoDialogShower dialogShower)
			: base(settings, manager, progressViewModel, regedit,  removeBrandingVisibilityProvider, presetAnalyticsCollector, urlTracksResolutionStatisticsManager, workingProject,
			options, tempFolderManager, conversionTimeEstimator, navigator, analytics, sellingWizardsManager, dialogShower)
		{
			_settings = settings;
			_workingProject = workingProject;

			// The presets are cleared first, then rebuilt as HTML5PresetViewModel wrappers in the
			// same order as _settings.Presets.
			_presets.Clear(); 
			
			foreach (var preset in _settings.Presets)
			{
				_presets.Add(new HTML5PresetViewModel(preset));
			}

		}

		public override void ShowProperties()
		{
			if (_removeBrandingVisibilityProvider.IsNeedToShow)
				_analytics.HandleEvent(new RemoveBrandingOutputFormShownEvent(Format));

			_outputPropertiesCalc.Init();

			FormatSettings.RewriteExistenedFile = false;
			// The directory is saved so it can be restored if it is empty once navigation returns.
			string oldDir = FormatSettings.OutputDirectory;

			// One track takes its own title, a join takes the join title, and separate tracks get
			// no file name. Each named case gets the current preset's extension.
			if (Track.Tracks.Count <= 1)
				FormatSettings.OutputFileName = Track.Tracks[0].Title + "." + _settings.Preset.FormatFile.Extension;
			else if (JoinSettings.Join)
				FormatSettings.OutputFileName = JoinSettings.Instance.Title + "." + _settings.Preset.FormatFile.Extension;
			else
				FormatSettings.OutputFileName = "";
			
			FormatSettings.CorrectnessFileSizeFactor = 1;
			CalculateOutputFormatProperties(true);

			// Entries show only directories while this screen is open and are switched back after
			// NavigateTo returns.
			foreach (OutputPathViewModel viewModel in OutputPathCollection)
			{
				viewModel.OnlyDirectoryShow = true;
			}

			// A stored index of -1 falls back to the first path entry, and manual mode is reset
			// before the screen opens.
			OutputPathSelectedIndex = FormatSettings.OutputPathCurrentIndex != -1 ? FormatSettings.OutputPathCurrentIndex : 0;
			OutputPathTextChangedManual = false;

			_navigator.NavigateTo(this);

			if (FormatSettings.OutputDirectory == "")
				FormatSettings.OutputDirectory = oldDir;
			// Any output-properties calculation still running is cancelled once the screen is
			// left.
			CancelCalculationOutputFormatProperties();

			foreach (OutputPathViewModel viewModel in OutputPathCollection)
			{
				viewModel.OnlyDirectoryShow = false;
			}
		}

		protected override void CalculationOutputFormatPropertiesFinished()
		{
			OutputFormatProperties = _outputPropertiesCalc.PropertiesString;
			IsCalculatingFormatProperties = false;

			// The size figures are refreshed only after the properties string is stored and the
			// calculating flag is cleared.
			UpdateFileSizeValues();

			OnPropertyChanged("IsCalculatingFormatProperties");
		}

		private void UpdateFileSizeValues()
		{
			// The per-group values are refreshed first, then every property derived from them is
			// raised. LimitSizeRedString and SizeInMBytesString are used here as property names.
			_outputFileSizeViewModel.UpdateValues();

			OnPropertyChanged("MaxSizeInMBytes");
			OnPropertyChanged("MinSizeInMBytes");
			OnPropertyChanged(LimitSizeRedString);
			OnPropertyChanged(SizeInMBytesString);
			OnPropertyChanged("OutputFileSize");
			OnPropertyChanged("EditedSizeInMBytes");
		}

		public void OkLimitFileSize()
		{
			OutputFileSizeViewModel.OkLimitFileSize();
			OnPropertyChanged(SizeInMBytesString);
			OnPropertyChanged("OutputFileSize");
		}

		protected override void StartProcess()
		{
			// The project is saved before the preset check, so it is saved even when conversion
			// does not start.
			_workingProject.SafeSaveProject(null);

			// With no chosen preset a DravotoDialog is shown and the base process is not started.
			if (_settings.ChosenPresets.Count == 0)
			{
				DravotoDialog.Show("", "");
				return;
			}

			foreach (Track track in Track.Tracks)
			{
				// Each track's output audio and video formats are cleared, and the output
				// directory is initialised before the base process runs.
				track.OutputAudioFormat = null;
				track.OutputVideoFormat = null;
			}

			_settings.InitOutputDirectory();

			base.StartProcess();
		}

		protected override void Browse()
		{
			FolderBrowserDialog folderBrowser = new FolderBrowserDialog
			{
				SelectedPath = FormatSettings.OutputDirectory,
				Description = QuavaLia.ChooseOutputFolder,
			};
			
			if (folderBrowser.ShowDialog() == DialogResult.OK)
			{

				// A folder already in the list is selected instead of being added again.
				for (int i = 0; i < OutputPathCollection.Count; i++)
				{
					if (OutputPathCollection[i].Directory.Equals(folderBrowser.SelectedPath))
					{
						OutputPathSelectedIndex = i;
						OnPropertyChanged("OutputPathSelectedIndex");
						OnPropertyChanged("OutputPathCollection");
						return;
					}
				}

				// The list keeps at most five entries: with five present, the oldest at index 0 is
				// removed and the new folder becomes the fifth, at index 4.
				if (OutputPathCollection.Count >= 5)
				{
					OutputPathCollection.RemoveAt(0);
				}
				OutputPathCollection.Add(new OutputPathViewModel(FormatSettings.OutputFileName, folderBrowser.SelectedPath));

				// The new entry shows only its directory, like the entries set up in
				// ShowProperties, and becomes the selected one.
				OutputPathCollection[OutputPathCollection.Count - 1].OnlyDirectoryShow = true;

				OutputPathSelectedIndex = OutputPathCollection.Count - 1;
				OnPropertyChanged("OutputPathSelectedIndex");
				OnPropertyChanged("OutputPathCollection");
			}
		}
	}
}
