using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Common;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using ConverterCommon.ViewModels;
using Microsoft.Win32;
using VideoConverter.Tests.Helpers;
using VideoConverter.ViewModels;
using Regedit = Common.Tools.Regedit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// A throwaway key and folder holding a logo; the media clip, as a 10-second track, is the converter's only track; jobs write to folder/out.
    /// </summary>
    public abstract class OneClipJobTestBase : IDisposable
    {
        /// <summary>
        /// A 1-second 64x48 MPEG-2 video with AAC sound in a transport stream.
        /// </summary>
        public static readonly string MediaClip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MiroVia", "Data", "clip.ts");

        protected readonly string _path = @"Software\VideoConverter.Tests.MiroVia." + Guid.NewGuid().ToString("N");
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N"));
        protected readonly string _logo;
        protected readonly Options _options;
        protected AppServices _services;

        protected OneClipJobTestBase()
        {
            Directory.CreateDirectory(_dir);
            _options = new Options(new Regedit(_path));
            _logo = Path.Combine(_dir, "logo.png");
            using (var bitmap = new Bitmap(16, 8))
                bitmap.Save(_logo, ImageFormat.Png);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
            Track.Tracks.Add(new VideoTrack { FileName = MediaClip, Title = "clip", Duration = TimeSpan.FromSeconds(10) });
        }

        public virtual void Dispose()
        {
            Track.Tracks.Clear();
            SettingsBase.CurrentFormat = null;
            FormatSettings.OutputPathCollection.Clear();
            _services?.Options.DeleteTempFolder();
            // the start's settings write themselves back when finalized: that happens while their key is still there
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// An MP4 job of the clip, branded with the logo and the watermark when needToAddBranding says so.
        /// </summary>
        protected ConvertManager NewManager(FormatSettings settings, Func<bool> needToAddBranding)
        {
            FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
            return new ConvertManager(settings, _options, needToAddBranding, null, new LogoJoiner(_logo), new WatermarkService("MiroVia"),
                null, null, false, null, null);
        }

        /// <summary>
        /// The user chooses the format in the start's main window and converts the tracks in its dialog: the job's progress window.
        /// </summary>
        protected ProgressViewModel ConvertFromMenu(string format)
        {
            // the output folder an earlier session saved
            Directory.CreateDirectory(Path.Combine(_dir, "out"));
            new Regedit(_path).SetValue("OutputDirectory", Path.Combine(_dir, "out"));
            var navigator = new RecordingNavigator { User = shown => (shown as ConvertPropertiesViewModel)?.ConvertCommand.Execute(null) };
            _services = new AppServices(new Regedit(_path));
            var mainViewModel = _services.CreateMainViewModel(navigator, null);
            foreach (var track in Track.Tracks)
                mainViewModel.Tracks.Add(new ProjectTests.Row(track));
            mainViewModel.ChooseFormat(format);
            return (ProgressViewModel)navigator.Shown.Last();
        }

        protected static void Poll(ProcessManagerBase manager, int times = 1)
        {
            for (int i = 0; i < times; i++)
                ((ConvertManager)manager).Converter.CheckConvertStatus(null, EventArgs.Empty);
        }
    }
}
