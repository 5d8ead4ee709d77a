using System.IO;
using FMMediaSourceLib;

namespace ConverterCommon.Models
{
    /// <summary>
    /// Appends the program's logo clip (an image shown for LogoDuration) to a converted video.
    /// </summary>
    public class LogoJoiner
    {
        public const long LogoDuration = 3000000;

        public LogoJoiner(string logoFileName)
        {
            LogoFileName = logoFileName;
        }

        public string LogoFileName { get; }

        /// <summary>
        /// The source followed by the logo; throws when the logo can't be opened, so a branded job
        /// never goes out without it.
        /// </summary>
        public virtual MediaSourceJoin Join(MediaSource source)
        {
            if (!File.Exists(LogoFileName))
                throw new FileNotFoundException("Logo not found", LogoFileName);
            MediaSourceImage logo = new MediaSourceImage();
            if (logo.Open(LogoFileName) != 0)
                throw new IOException("Logo can't be opened: " + LogoFileName);
            logo.DurationOriginal = LogoDuration;
            MediaSourceJoin join = new MediaSourceJoin();
            join.Add(source, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            join.Add(logo, FM_TRANSITION.FM_TRANSITION_NONE, 0);
            return join;
        }
    }
}
