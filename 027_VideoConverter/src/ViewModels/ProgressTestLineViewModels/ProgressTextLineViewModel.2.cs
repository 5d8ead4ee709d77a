/*
 * Progress row for one conversion. It adds a site thumbnail, hardware acceleration text and an
 * Open action for the finished output. The acceleration setters refresh ConversionTechnologies,
 * and ProcessState changes refresh the lazily created OpenCommand. CanOpen gates both the command
 * and the success button. Open picks the route by target: a web address goes to the shell, and an
 * existing file goes to its associated player or to Explorer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Common;
using Common.DravotoDialogs;
using ConverterCommon.Enums;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Properties;
using ConverterCommon.ViewModels;
using System.Drawing;
using System.Drawing.Imaging;
using AlvaLin;
using Common.Tools;
using VideoConverter.Commands;
using VideoConverter.Tools;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
	public partial class ProgressTextLineViewModel : ProgressTextLineViewModelBase 
	{
        static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public ProgressTextLineViewModel(String format, IOptions option, bool isSuperSpeedPackFormVisible,
            Func<bool> isBindingsEnabled) 
            : base(format, isSuperSpeedPackFormVisible, isBindingsEnabled)
		{
			// Both flags start at ToDependOnAppSettings. The ConversionTechnologies switches match
			// neither flag in this state, so no text appears until a setter assigns Supported or
			// Unsupported.
			_useCUDA = TechnologyState.ToDependOnAppSettings;
			_useDXVA = TechnologyState.ToDependOnAppSettings;
			_option = option;
		}
      
        public ProgressTextLineViewModel(String format, IOptions options, SiteID siteId,
            bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled) 
            : this(format, options, isSuperSpeedPackApplicable, isBindingsEnabled)
		{
			// The site thumbnail is saved as PNG into memory, and the bytes are copied into a
			// fresh stream for the BitmapImage. Assigning SiteImage here makes SiteIdVisibility
			// true for rows built with a site.
			var bmp = new Bitmap(siteId.GetSiteThumbnail());
			var mem = new MemoryStream();
			bmp.Save(mem, ImageFormat.Png);
			SiteImage = new BitmapImage();
			SiteImage.BeginInit();
			SiteImage.StreamSource = new MemoryStream(mem.ToArray());
			SiteImage.EndInit();
		}
      
        public bool SiteIdVisibility { get { return SiteImage != null; } }

        public override bool SuccessButtonVisibility { get { return CanOpen(); } }

        public override String FormatProperties
		{
			get 
			{
			    // When a site icon is shown, the format text gets a leading dash, for example "— "
			    // followed by the base text.
			    return !SiteIdVisibility ? base.FormatProperties : "— " + base.FormatProperties;
			}
			set { base.FormatProperties = value; }
		}

		public TechnologyState UseCUDA
		{
			get { return _useCUDA; }
			set
			{
				_useCUDA = value;
				// ConversionTechnologies is computed from both flags, so changing either one has
				// to announce it.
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

		public String ConversionTechnologies
		{
		    get
		    {
		        // With automatic acceleration off, the result is null whatever the flags hold.
		        if (!_option.AutoAcceleration) 
		            return null;

		        var tech = "";
		        // Each state adds its own text, and parts are joined with ", ". For example, CUDA
		        // Supported and DXVA Unsupported give the CUDA-on text, then ", ", then the
		        // DXVA-off text. If neither flag is Supported or Unsupported, tech stays empty and
		        // null is returned.
		        switch (UseCUDA)
		        {
		            case TechnologyState.Supported: tech += MiroVia.WndToolTipCUDAOn; break;
		            case TechnologyState.Unsupported: tech += MiroVia.WndToolTipCUDAOff; break;
		        }
		        switch (UseDXVA)
		        {
		            case TechnologyState.Supported:
		                if (tech != "")
		                    tech += ", ";
		                tech += MiroVia.WndToolTipDXVAOn;
		                break;

		            case TechnologyState.Unsupported:
		                if (tech != "")
		                    tech += ", ";
		                tech += MiroVia.WndToolTipDXVAOff;
		                break;
		        }

                return tech == "" ? null : tech; 
		    }
		}

        public override ProcessState ProcessState
		{
			get { return base.ProcessState; }
			set
			{
				base.ProcessState = value;
				// CanOpen reads ProcessState, so the command must re-query. The command is null
				// until OpenCommand is first read.
				if (_openCommand != null)
					_openCommand.RaiseCanExecuteChanged();
			}
		}

		public ICommand OpenCommand 
		{
            // The command is created on first access and reused afterwards.
            get { return _openCommand ?? (_openCommand = new DelegateCommand(Open, CanOpen)); }
		}

	    bool CanOpen()
	    {
	        // Open is allowed only after success, when the format is neither "Youtube" nor "BD",
	        // and when FileName is null or does not end in ".iso".
	        return State == LineState.Success && _format != "Youtube" && _format != "BD" && ProcessState == ProcessState.Success &&
                   (FileName == null ||
                    (FileName != null && !FileName.EndsWith(".iso")));
	    }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Platform error handling")]
        void Open()
		{
		    // Addresses starting with "http:" go to the shell, and any failure is ignored.
		    if (FileName.StartsWith("http:"))
		    {
		        try { System.Diagnostics.Process.Start(FileName); } catch { }
		        return;
		    }

		    // If the file exists, a Win32Exception from OpenMediaFile leads to the open-as dialog.
		    // Any other exception shows the opening-error message.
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
			    catch(Exception)
			    {
			        _logger.Debug("Opening file error.");
			        DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextOpeningError);
			    }
			    return;
			}

            _logger.Debug("File not exist.");
			DravotoDialog.Show(QuavaLia.MsgTitleNoFile, QuavaLia.MsgTextNoFile);
		}

        void OpenMediaFile()
	    {
            // If the associated executable's path contains "MiroVia" or "DravotoVC", the open-with
            // dialog is shown instead of launching.
            var pathToPlayer = ExecutableFinder.FindExecutable(FileName);

            if (pathToPlayer.Contains("MiroVia") || pathToPlayer.Contains("DravotoVC"))
            {
                OpenWithDialog.ShowDialog(FileName);
                return;
            }

            // Otherwise Explorer is started with the quoted path, so paths with spaces arrive as
            // one argument.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Explorer")
            {
                UseShellExecute = false,
                Arguments = "\"" + FileName + "\""
            });
        }
    }
}
