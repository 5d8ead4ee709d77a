using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common;
using Common.Service;
using ConverterCommon.DataConverters;
using ConverterCommon.Enums;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.ViewModels;
using AlvaLin;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;
using VideoConverter.Commands;
using VideoConverter.Tools;
using System.Runtime;
using System.ServiceModel;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    /// <summary>
    /// Progress line for a single conversion or download, with optional source-site icon, hardware
    /// acceleration tooltip and an open command.
    /// </summary>
    public class ProgressTextLineViewModel : ProgressTextLineViewModelBase
    {
        #region Constructor

        public ProgressTextLineViewModel(string format)
            : base(format)
        {

        }

        public ProgressTextLineViewModel(string format, SiteID siteId)
            : base(format)
        {
            // The site thumbnail is stored as PNG in memory and loaded into a BitmapImage from a
            // separate stream.
            var bmp = new Bitmap(siteId.GetSiteThumbnail());

            var bmpSource = new MemoryStream();
            bmp.Save(bmpSource, ImageFormat.Png);

            SiteImage = new BitmapImage();
            SiteImage.BeginInit();
            SiteImage.StreamSource = new MemoryStream(bmpSource.ToArray());
            SiteImage.EndInit();
        }

        #endregion

        #region Fields

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private const string ConversionTechnologiesString = "ConversionTechnologies";
        private DelegateCommand _openCommand;
        private TechnologyState _useCUDA = TechnologyState.None;
        private TechnologyState _useDXVA = TechnologyState.None;

        #endregion

        #region Properties

        public bool SiteIdVisibility
        {
            get
            {
                if (SiteImage == null)
                {
                    return false;
                }
                return true;
            }
        }

        public override bool SuccessButtonVisibility
        {
            get { return CanOpen(); }
        }

        public BitmapImage SiteImage { get; private set; }

        public override string FormatProperties
        {
            get
            {
                if (!SiteIdVisibility)
                {
                    return base.FormatProperties;
                }
                else return "— " + base.FormatProperties;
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
                OnPropertyChanged(ConversionTechnologiesString);
            }
        }

        public TechnologyState UseDXVA
        {
            get { return _useDXVA; }
            set
            {
                _useDXVA = value;
                OnPropertyChanged(ConversionTechnologiesString);
            }
        }

        public string ConversionTechnologies
        {
            get
            {
                // Returns null when automatic acceleration is off, so no tooltip is shown.
                if (!Options.Instance.AutoAcceleration) return null;
                string str = string.Empty;

                switch (UseCUDA)
                {
                    case TechnologyState.Enable:
                        str += MiroVia.WndToolTipCUDAOn;
                        break;
                    case TechnologyState.Disable:
                        str += MiroVia.WndToolTipCUDAOff;
                        break;
                }

                switch (UseDXVA)
                {
                    case TechnologyState.Enable:
                        // Adds a separator only when CUDA already contributed text, e.g. "CUDA on,
                        // DXVA off".
                        if (str != string.Empty) str += ", ";
                        str += MiroVia.WndToolTipDXVAOn;
                        break;
                    case TechnologyState.Disable:
                        if (str != string.Empty) str += ", ";
                        str += MiroVia.WndToolTipDXVAOff;
                        break;
                }
                // Null rather than an empty string when neither technology is in a known state.
                return str == string.Empty ? null : str;
            }
        }

        public override ProcessState ProcessState
        {
            get { return base.ProcessState; }
            set
            {
                base.ProcessState = value;
                // The open button's enabled state depends on ProcessState, so the command is told
                // to re-query it.
                if (_openCommand != null)
                {
                    _openCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ICommand OpenCommand
        {
            get
            {
                return _openCommand ??
                       (_openCommand = new DelegateCommand(Open, CanOpen));
            }
        }

        #endregion

        #region Method

        private bool CanOpen()
        {
            // Only successful, approved lines that are not Youtube or BD can be opened; ISO images
            // are also excluded.
            if (State == LineState.Success && _format != "Youtube" && _format != "BD" &&
                ProcessState == ProcessState.Approved)
            {
                if (FileName != null && FileName.EndsWith(".iso"))
                {
                    return false;
                }
                return true;
            }
            else
                return false;
        }

        private void Open()
        {
            // Web results are handed to the shell and any failure to start is ignored.
            if (FileName.StartsWith("http:"))
            {
                try
                {
                    Process.Start(FileName);
                }
                catch
                {
                }
            }

            else if (File.Exists(FileName))
            {
                try
                {
                    // Explorer is started with the file path in quotes so paths with spaces stay
                    // one argument.
                    var si = new ProcessStartInfo("Explorer");
                    si.UseShellExecute = false;
                    si.Arguments = "\"" + FileName + "\"";
                    Process.Start(si);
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

        #endregion
    }
}
