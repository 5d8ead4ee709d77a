/*
 * The view model behind one progress line of a conversion or download. It builds a site icon,
 * shows which hardware acceleration is in use, and offers an Open command for the finished output.
 * Changing ProcessState re-queries the command, so the Open button turns on as soon as the job
 * finishes. Open sends URLs, existing files and missing files down separate paths, and each
 * failure ends in a dialog rather than an exception.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Analytics.Events.FVC;
using Common;
using Common.DravotoDialogs;
using Common.IO;
using Monetization.Services;
using NLog;
using ConverterCommon.Enums;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using VideoConverter.Commands;
using AlvaLin;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public partial class ProgressTextLineViewModel : ProgressTextLineViewModelBase
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public ProgressTextLineViewModel(string format, IOptions option, bool isSuperSpeedPackFormVisible, Func<bool> isBindingsEnabled,
            Analytics.IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : base(format, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
		{
			// With both at NoWayToUse, ConversionTechnologies returns null until a caller sets one
			// of them.
			_useCUDA = TechnologyState.NoWayToUse;
			_useDXVA = TechnologyState.NoWayToUse;
			_option = option;
		}

        public ProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isSuperSpeedPackApplicable,
            Func<bool> isBindingsEnabled, Analytics.IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : this(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
		{
			// Re-encodes the site thumbnail as PNG bytes, because SiteIcon holds raw image data
			// rather than a Bitmap.
			var stream = new MemoryStream();
			Bitmap bitmap = new Bitmap(siteId.GetSiteThumbnail());
			bitmap.Save(stream, ImageFormat.Png);
			SiteIcon = stream.ToArray();
			_option = options;
		}

		public bool SiteIdVisibility
		{
			get { return SiteImage != null; }
		}
		public override bool SuccessButtonVisibility
		{
			get { return CanOpen(); }
		}

		public override string FormatProperties
		{
			get
			{
				// When a site image is shown, a dash is put in front so the text reads as a suffix
				// to the icon.
				return SiteIdVisibility ? "— " + base.FormatProperties : base.FormatProperties;
			}
			set
			{
				base.FormatProperties = value;
			}
		}

		public TechnologyState UseCUDA
		{
			get { return _useCUDA; }
			set
			{
				_useCUDA = value;
				OnPropertyChanged("ConversionTechnologies");
			}
		}
		public TechnologyState UseDXVA
		{
			get { return _useDXVA; }
			set
			{
				_useDXVA = value;
				OnPropertyChanged("ConversionTechnologies");
			}
		}

		public string ConversionTechnologies
		{
			get
			{
				// With auto acceleration off, no tooltip is shown whatever the CUDA and DXVA
				// states are.
				if (!_option.AutoAcceleration)
				{
					return null;
				}
				string tools = string.Empty;
				// Only UseAndApply and UseButNotApply add text; NoWayToUse adds nothing.
				switch (UseCUDA)
				{
					case TechnologyState.UseAndApply:
						tools += MiroVia.WndToolTipCUDAOn;
						break;
					case TechnologyState.UseButNotApply:
						tools += MiroVia.WndToolTipCUDAOff;
						break;
				}

				switch (UseDXVA)
				{
					case TechnologyState.UseAndApply:
						// The separator is added only if CUDA text came first. For example, CUDA
						// UseAndApply with DXVA UseButNotApply gives the CUDA-on text, then ", ",
						// then the DXVA-off text.
						if (tools != string.Empty)
						{
							tools += ", ";
						}
						tools += MiroVia.WndToolTipDXVAOn;
						break;
					case TechnologyState.UseButNotApply:
						if (tools != string.Empty)
						{
							tools += ", ";
						}
						tools += MiroVia.WndToolTipDXVAOff;
						break;
				}
				// Both NoWayToUse leaves an empty string, which is turned into null so the tooltip
				// is hidden.
				return tools == string.Empty ? null : tools;
			}
		}

		public override ProcessState ProcessState
		{
			get { return base.ProcessState; }
			set
			{
				base.ProcessState = value;
				// The command is created lazily, so before the first OpenCommand read there is
				// nothing to notify.
				if (_openCommand != null)
				{
					_openCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public ICommand OpenCommand
		{
			get { return _openCommand ?? (_openCommand = new DelegateCommand(Open, CanOpen)); }
		}

		static private bool IsIsoFile(string str)
		{
			// The compare is case-insensitive because of ToLower; a null name gives false.
			return str != null && Path.GetExtension(str).ToLower() == ".iso";
		}

		private bool CanOpen()
		{
			// The line must be Cut and Finished. Two format names are excluded, and so is ISO
			// output.
			return State == LineState.Cut && ProcessState == ProcessState.Finished && _format != "Youtube"
				&& _format != "BD" && !IsIsoFile(FileName);
		}

		private void Open()
		{
			// The click is reported before any check, so failed opens are counted too.
			_analytics?.HandleEvent(new PlayConvertedFileClickEvent(_format));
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

		private void OpenMediaFile()
		{
			// If the associated executable's path contains either of two names, the Open As dialog
			// is shown rather than launching that program.
			string prog = ExecutableFinder.FindExecutable(FileName);
			if (prog.Contains("MiroVia") || prog.Contains("DravotoVC"))
			{
				OpenAsDialog.ShowDialog(FileName);
			}
			else
			{
				// Starts Explorer with the quoted path so that paths with spaces stay one
				// argument; Explorer then opens the file with its associated app.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Explorer")
				{
					UseShellExecute = false,
					Arguments = '"' + FileName + '"'
				});
			}
		}
	}
}
