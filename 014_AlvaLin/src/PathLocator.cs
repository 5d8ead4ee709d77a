/*
 * Serializable pair of file paths, one for a video stream and one for an audio stream, with a
 * parameterless constructor for serializers.
 */
using System;

namespace AlvaLin
{
    [Serializable]
    public class PathLocator
    {
        public PathLocator()
        {
        }

        public PathLocator(string videoPath,
                        string audioPath)
        {
            VideoPath = videoPath;
            AudioPath = audioPath;
        }

        public string VideoPath { get; set; }
        public string AudioPath { get; set; }
    }
}
