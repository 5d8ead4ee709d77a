using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Common.Tools;
using ConverterCommon.Models;
using ConverterCommon.Models.ConvertSettings;
using ConverterCommon.Models.Manager;
using ConverterCommon.Models.Tracks;
using ConverterCommon.Services.Watermark;
using Microsoft.Win32;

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
            Registry.CurrentUser.DeleteSubKeyTree(_path, false);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// An MP4 job of the clip, branded with the logo and the watermark when needToAddBranding says so.
        /// </summary>
        protected ConvertManager NewManager(FormatMP4Settings settings, Func<bool> needToAddBranding)
        {
            FormatSettings.OutputDirectory = Path.Combine(_dir, "out");
            return new ConvertManager(settings, _options, needToAddBranding, null, new LogoJoiner(_logo), new WatermarkService("MiroVia"),
                null, null, false, null, null);
        }
    }
}
