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
using WelroTo;
using Regedit = Common.Tools.Regedit;

namespace VideoConverter.Tests.MiroVia
{
    /// <summary>
    /// A throwaway key and folder holding a logo and one 10-second 1080p clip, the converter's only track; jobs write to folder/out.
    /// </summary>
    public abstract class OneClipJobTestBase : IDisposable
    {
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
            string clip = Path.Combine(_dir, "clip.avi");
            File.WriteAllBytes(clip, new byte[16]);
            JoinSettings.Join = false;
            Track.Tracks.Clear();
            Track.Tracks.Add(new VideoTrack
            {
                FileName = clip, Title = "clip", Duration = TimeSpan.FromSeconds(10),
                VideoFormat = new FormatCodecVideo { Width = 1920, Height = 1080, Bitrate = 8000000, FrameRate = 25 },
                AudioFormat = new FormatCodecAudio { Bitrate = 192000, SampleRate = 48000, Channels = 2 }
            });
        }

        public virtual void Dispose()
        {
            Track.Tracks.Clear();
            FormatSettings.OutputPathCollection.Clear();
            _services?.Options.DeleteTempFolder();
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
        /// The user chooses the format in the start's main window and converts the clip in its dialog: the job's progress window.
        /// </summary>
        protected ProgressViewModel ConvertFromMenu(string format)
        {
            FormatSettings.OutputPathCollection.Add(new OutputPathViewModel(null, Path.Combine(_dir, "out")));
            var navigator = new RecordingNavigator { User = shown => (shown as ConvertPropertiesViewModel)?.ConvertCommand.Execute(null) };
            _services = new AppServices(new Regedit(_path));
            _services.CreateMainViewModel(navigator, null).ChooseFormat(format);
            return (ProgressViewModel)navigator.Shown.Last();
        }

        protected static void Poll(ProcessManagerBase manager, int times = 1)
        {
            for (int i = 0; i < times; i++)
                ((ConvertManager)manager).Converter.CheckConvertStatus(null, EventArgs.Empty);
        }
    }
}
