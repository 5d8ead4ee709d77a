/*
 * Progress line for one converted item. It can show a site thumbnail, a tooltip built from the
 * hardware-acceleration states, and an Open command for the finished output. CanOpen serves both
 * the success button's visibility and the command's enabled state. Setting ProcessState re-queries
 * the command. Open sends the analytics event, then opens the output: a URL goes to SafeOpenUri,
 * an existing file goes to OpenMediaFile, and a failure or missing file shows a dialog.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Input;
using Analytics;
using Analytics.Events.FVC;
using NLog;
using ConverterCommon;
using ConverterCommon.DataConverters;
using ConverterCommon.Enums;
using ConverterCommon.Models;
using ConverterCommon.Models.Manager;
using ConverterCommon.Services;
using ConverterCommon.Tools;
using ConverterCommon.ViewModels;
using Common;
using Common.DravotoDialogs;
using Common.Services;
using AlvaLin;
using GAnalytics.Common;
using Monetization.Services;
using Toggling;
using Properties;
using VideoConverter.Commands;
using VideoConverter.Tools;
using SplitTesting;
using SplitTesting.Tests;
using Application = System.Windows.Forms.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ProcessState = ConverterCommon.Models.Manager.ProcessState;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public class ProgressTextLineViewModel: ProgressTextLineViewModelBase, ISiteProgressTextLineViewModel
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private IOptions _option;
        /// <summary>
        /// Both acceleration states start as Available. That state adds nothing to the
        /// ConversionTechnologies text.
        /// </summary>
        private TechnologyState _useCUDA;
        private TechnologyState _useDXVA;

        public ProgressTextLineViewModel(string format, IOptions option, bool isSuperSpeedPackFormVisible, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : base(format, isSuperSpeedPackFormVisible, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
        {
            _useCUDA = TechnologyState.Available;
            _useDXVA = TechnologyState.Available;
            _option = option;
        }

        public ProgressTextLineViewModel(string format, IOptions options, SiteID siteId, bool isSuperSpeedPackApplicable, Func<bool> isBindingsEnabled,
            IAnalytics analytics, IPackRegistry packRegistry, IDravotoPlayer dravotoPlayer)
            : this(format, options, isSuperSpeedPackApplicable, isBindingsEnabled, analytics, packRegistry, dravotoPlayer)
        {
            // Runs after the chained constructor. The site thumbnail is converted to PNG bytes in
            // memory and loaded into a WPF BitmapImage. A non-null SiteImage is what makes
            // SiteIdVisibility true.
            var thumb = new System.Drawing.Bitmap(siteId.GetSiteThumbnail());
            var memory = new MemoryStream();
            thumb.Save(memory, ImageFormat.Png);
            SiteImage = new global::System.Windows.Media.Imaging.BitmapImage(); // Here we put the image source.
            SiteImage.BeginInit();
            // A fresh stream over a copy of the bytes is used, so the source stream is not read
            // from its end position after Save.
            SiteImage.StreamSource = new MemoryStream(memory.ToArray());
            SiteImage.EndInit();
            _option = options;
        }

        public bool SiteIdVisibility { get { return SiteImage != null; } }

        #region IProcessTextLineViewModel Members
        public override bool SuccessButtonVisibility
        {
            get { return CanOpen(); }
        }

        public override string FormatProperties { get {
            // There are three cases. With no site image, the text is returned unchanged. With a
            // site image, it is also unchanged when both the build toggle and the split-test group
            // are enabled. In the remaining case, a site image with either check off, it gets a
            // dash prefix.
            if(Configuration.IsEnabled<FoundlingBuildConfigToggle>() && SplitTests.Get<SpeedUpFoundlingSplitTest>().AddedAndRolledWith(SpeedUpFoundlingSplitTest.Groups.Enabled) && SiteIdVisibility){
                return base.FormatProperties;
            }else if (!SiteIdVisibility)
            {
                return base.FormatProperties;
            }
            else
            {
                // The dash separates the format text from the site thumbnail shown before it.
                return "— " + base.FormatProperties;
            }
        } 
            set { base.FormatProperties = value; }
        }

        public TechnologyState UseCUDA
        {
            get { return _useCUDA; }
            set
            {
                _useCUDA = value;
                // Both setters raise the same notification because ConversionTechnologies is built
                // from both states.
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
                // Returning null, rather than an empty string, when auto acceleration is off means
                // no tooltip text at all.
                if (!_option.AutoAcceleration)
                    return null;

                var toolTip = string.Empty;

                switch (UseCUDA)
                {
                    case TechnologyState.OnWorked:
                        toolTip += MiroVia.WndToolTipCUDAOn;
                        break;
                    case TechnologyState.OnFaulted:
                        toolTip += MiroVia.WndToolTipCUDAOff;
                        break;
                }

                switch (UseDXVA)
                {
                    case TechnologyState.OnWorked:
                        // A ", " separator is added only when the CUDA part has already written
                        // something. For example, CUDA OnWorked plus DXVA OnFaulted gives the
                        // CUDA-on text, then ", ", then the DXVA-off text.
                        if (toolTip != string.Empty) toolTip += ", ";
                        toolTip += MiroVia.WndToolTipDXVAOn;
                        break;
                    case TechnologyState.OnFaulted:
                        if (toolTip != string.Empty) toolTip += ", ";
                        toolTip += MiroVia.WndToolTipDXVAOff;
                        break;
                }

                // If neither state is OnWorked or OnFaulted, the string stays empty and null is
                // returned.
                return toolTip == string.Empty ? null : toolTip;
            }
        }

        public override ConverterCommon.Models.Manager.ProcessState ProcessState
        {
            get
            {
                return base.ProcessState;
            }
            set
            {
                base.ProcessState = value;
                // The command may not exist yet because OpenCommand creates it lazily, hence the
                // null check. When it does exist, this makes the Open control re-evaluate CanOpen
                // for the new state.
                _openCommand?.RaiseCanExecuteChanged();
            }
        }
        #endregion

        private DelegateCommand _openCommand;

        /// <summary>
        /// Created on first access, with CanOpen as its enabled check.
        /// </summary>
        public ICommand OpenCommand { get { return _openCommand ?? (_openCommand = new DelegateCommand(Open, CanOpen)); } }

        private static bool IsIsoFile(string str)
        {
            // The comparison is made on the lowercased extension, so ".ISO" also matches. A null
            // name gives false.
            return str != null && Path.GetExtension(str).ToLower() == ".iso";
        }

        private bool CanOpen()
        {
            // Opening requires both the line state and the process state to be Completed. It is
            // also refused for the "Youtube" and "BD" formats and for .iso outputs.
            return State == LineState.Completed &&
                   ProcessState == ProcessState.Completed && _format != "Youtube" && _format != "BD"
                   && !IsIsoFile(FileName);
        }

        private void Open()
        {
            // The click is recorded before opening is attempted, so failed opens are counted as
            // well.
            _analytics?.HandleEvent(new PlayConvertedFileClickEvent(_format));
            if (IsUrl(FileName))
            {
                SafeOpenUri(new Uri(FileName));
            }
            else if (File.Exists(FileName))
            {
                try
                {
                    // Open the file
                    OpenMediaFile();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    _logger.Debug("File not opened. Win32Exception. No application is setted to this file type.");
                    // No application installed to open that format
                   OpenAsDialog.ShowDialog(FileName);
                }
                catch (Exception)
                {
                    _logger.Debug("Opening file error.");
                    // Other exceptions
                    DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextOpeningError);
                }
            }
            else
            {
                _logger.Debug("File not exist.");
                // Output file not exist
                DravotoDialog.Show(QuavaLia.MsgTitleNoFile, QuavaLia.MsgTextNoFile);
            }
        }

        private void OpenMediaFile()
        {
            var appPath = ExecutableFinder.FindExecutable(FileName);
            // If the associated executable's path contains either of these names, an open-with
            // dialog is shown instead of launching the file.
            if (appPath.Contains(@"MiroVia") || appPath.Contains("DravotoVC"))
            {
                OpenWithDialog.ShowDialog(FileName);
            }
            else
            {
                // Explorer is given the path in quotes so that a path with spaces stays a single
                // argument. Explorer then opens the file with its default application.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Explorer") { UseShellExecute = false, Arguments = "\"" + FileName + "\"" });
            }
        }

    }
}
