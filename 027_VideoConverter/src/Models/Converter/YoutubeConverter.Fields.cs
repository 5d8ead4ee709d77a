using System;
using VideoConverter.Models.ConvertSettings;

namespace VideoConverter.Models.Converter
{
    public partial class YoutubeConverter
    {
        private readonly YouTubeSettings _youTubeSettings;
        private int _slideShowWidth;
        private int _slideShowHeight;

        /// <summary>
        /// The longest video the service takes; longer tracks are split into parts of this length.
        /// </summary>
        public TimeSpan MaxYoutubeVideoLength { get; private set; }

        /// <summary>
        /// The outputs are written to the temp folder: their estimated size in bytes.
        /// </summary>
        public long SizeForTempInBytes
        {
            get { return (long)_sizeInBytes; }
        }

        private partial class YoutubeConvertSource
        {
            public int FirstIndexInJoin;
            public int LastIndexInJoin;
        }
    }
}
