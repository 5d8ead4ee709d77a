using System;
using System.Collections.Generic;
using System.IO;

namespace Analytics.Media
{
    /// <summary>
    /// Main purpose of VideoFileInfoExtractor class is to receive information about the properties of a given video file.
    /// </summary>
    public class VideoFileInfoExtractor
    {
        /// <summary>
        /// The size of the file, the format of the video, the duration of the video
        /// </summary>
        static string[] GeneralFields = new string[] { "FileSize", "Format", "Duration" };

        /// <summary>
        /// The format of the video, bitrate, width, height, coding algorithm used, aspect ratio, the frame rate, number of frames, the stream size of the video, color space, the amount of bits per pixel
        /// </summary>
        static string[] VideoFields = new string[]
        {
            "Format",
            "BitRate",
            "Width",
            "Height",
            "CodecID",
            "DisplayAspectRatio/String",
            "FrameRate",
            "FrameCount",
            "StreamSize",
            "ColorSpace",
            "BitDepth"
        };

        /// <summary>
        /// The format of the audio signal, the format profile, the duration of the audio, bitrate mode (constant or variable bitrate), the audio bit rate, the number of  audio channels, sample rate, the stream size of the audio signal, coding algorithm used
        /// </summary>
        static string[] AudioFields = new string[]
        {
            "Format",
            "Format_Profile",
            "Duration",
            "BitRate_Mode",
            "BitRate",
            "Channel(s)",
            "SamplingRate",
            "StreamSize",
            "CodecID/Hint"
        };

        /// <summary>
        /// Main purpose of MediaInfoData class is to store detail information about the video file for Media Info Analytics.
        /// </summary>
        public class MediaInfoData
        {
            /// <summary>
            /// Contains the container information such as the size, format, duration and file times.
            /// </summary>
            public Dictionary<string, object> General { get;set; }

            /// <summary>
            /// Contains the video information.
            /// </summary>
            public Dictionary<string, object> Video { get; set; }

            /// <summary>
            /// Contains the audio  information. Can show more than one audio track if the file has more than one.
            /// </summary>
            public Dictionary<string, object> Audio { get; set; }

            /// <summary>
            /// Returns null both for a missing key and for a stored null; the three getters behave
            /// alike.
            /// </summary>
            public object GetGeneralValue(string key)
            {
                object value;

                // Throws if General was never set, since the dictionary is used without a null
                // check.
                if (!General.TryGetValue(key, out value))
                    return null;

                return value;
            }

            public object GetVideoValue(string key)
            {
                object value;

                if (!Video.TryGetValue(key, out value))
                    return null;

                return value;
            }

            public object GetAudioValue(string key)
            {
                object value;

                if (!Audio.TryGetValue(key, out value))
                    return null;

                return value;
            }
        }

        /// <summary>
        /// Builds info object about the video file.
        /// </summary>
        /// <param name="filename">The full path filename.</param>
        /// <returns>The MediaInfoData object instance.</returns>
        public static MediaInfoData GetMediaInfo(string filename)
        {
            // Any failure, such as an unreadable file or the native library being unavailable,
            // returns null instead of throwing, so callers must check for null.
            try
            {
                using (global::MediaInfo.DotNetWrapper.MediaInfo mediaInfoNet = new global::MediaInfo.DotNetWrapper.MediaInfo())
                {
                    mediaInfoNet.Open(filename);
                    // Complete mode makes the library expose all fields, not just the basic set,
                    // so every queried key can be resolved.
                    mediaInfoNet.Option("Complete", "1");

                    var generalDictionary = new Dictionary<string, object>();

                    foreach (string key in GeneralFields)
                    {
                        // Each key uses its own Inform template, e.g. "General;%FileSize%",
                        // returning only that value as a string.
                        mediaInfoNet.Option("Inform", string.Format("General;%{0}%", key));
                        // Values stay as the library's strings; a field the file lacks usually
                        // comes back as an empty string, not a missing key.
                        generalDictionary.Add(key, mediaInfoNet.Inform());
                    }

                    // File times come from the file system, not the library, and are stored as
                    // DateTime in UTC.
                    var fileInfo = new FileInfo(filename);

                    generalDictionary.Add("LastWriteTimeUtc", fileInfo.LastWriteTimeUtc);
                    generalDictionary.Add("CreationTimeUtc", fileInfo.CreationTimeUtc);

                    var videoDictionary = new Dictionary<string, object>();

                    foreach (string key in VideoFields)
                    {
                        mediaInfoNet.Option("Inform", string.Format("Video;%{0}%", key));
                        videoDictionary.Add(key, mediaInfoNet.Inform());
                    }

                    var audioDictionary = new Dictionary<string, object>();

                    foreach (string key in AudioFields)
                    {
                        // With several audio tracks, one template can return values for all of
                        // them concatenated in a single string.
                        mediaInfoNet.Option("Inform", string.Format("Audio;%{0}%", key));
                        audioDictionary.Add(key, mediaInfoNet.Inform());
                    }

                    return new MediaInfoData(){General = generalDictionary, Video = videoDictionary, Audio = audioDictionary};
                }
            }
            catch (Exception e)
            {
                // The error is only written to the console; the caller sees just the null result.
                Console.WriteLine(e);
                return null;
            }
        }
    }
}
