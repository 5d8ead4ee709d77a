/*
 * Prepares the layout of one audio track for download. Open runs ConfigThreadModel, which parses
 * the track's tables from videoUrl through AudioTableParser and then copies chunk offsets, chunk
 * sizes and sample sizes into fields through ConfigThreads. The calls in ConfigThreads follow a
 * fixed order: CalcChunkSizeArray needs the per-chunk sample counts that
 * GetSampleCountInOneChunkArray stores in the parser, and the total and the packed positions need
 * the chunk sizes. Until Open succeeds, the properties return null or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriNo;

using AlvaLin;

namespace TrackDownloaderLib
{
    /// <summary>
    /// Reads the chunk and sample tables of an audio track in an MP4 file
    /// </summary>
    public class TrackDownloader
    {
        string videoUrl;
        int[] fileStartPos;

        //chunk info
        int chunkCount;
        int sampleCount;

        AudioTableParser parser;

        //chunk size
        List<int> chunkSizeArr;      //array that contains chunk sizes    
        List<int> chunkOffsetArr;    // offset of each chunk start byte
        List<int> sampleSizesArr;
        List<int> samlesToChunkArr;


        List<int> newStartPos;       // New start position 
        List<int> newFinalPos;       // New finish position

        int totalAudioSize;
        /// <summary>
        /// Returns the chunk offsets read from 'stco', which are positions in the source file; the
        /// packed output positions are kept in newStartPos instead.
        /// </summary>
        public List<int> StartPosition
        {
            get { return chunkOffsetArr; }
        }

        public List<int> ChunkSize
        {
            get { return chunkSizeArr; }
        }

        /// <summary>
        /// Sum of all chunk sizes in bytes, held as an int and widened to long here.
        /// </summary>
        public long TotalSize
        {
            get { return totalAudioSize; }
        }

        public List<int> SampleSizeInfo
        {
            get { return sampleSizesArr; }
        }

        /// <summary>
        /// Total audio size in whole KiB, set by Open.
        /// </summary>
        int fullFileSize;
        /// <summary>
        /// The constructor always overwrites this initial value with its trackID argument.
        /// </summary>
        uint trackID = (uint)TrackType.TRACK_AUDIO_MPEG4_AAC;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vLinkInfo">An information structure with video link</param>
        public TrackDownloader(QualityInfo vLinkInfo, uint trackID)
        {
            videoUrl = vLinkInfo.m_url;
            this.trackID = trackID;
        }

        /// <summary>
        /// Calculate new and last positions in output file, based on chunk sizes 
        /// </summary>
        /// <returns></returns>
        private State.ErrorCode CalcNewPositions()
        {
            if ((chunkSizeArr == null) || (chunkSizeArr.Count <= 0))
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                newStartPos = new List<int>();
                newFinalPos = new List<int>();

                int startPos = 0;

                // A running sum lays the chunks end to end from 0, so each end equals the next
                // start. For example, sizes [220,240,100] give starts [0,220,460] and ends
                // [220,460,560].
                for (int i = 0; i < chunkSizeArr.Count; i++)
                {
                    newStartPos.Add(startPos);
                    newFinalPos.Add(startPos + chunkSizeArr[i]);
                    startPos += chunkSizeArr[i];
                }

                return State.ErrorCode.ALL_RIGTH;
            }
            catch (Exception)
            {
                return State.ErrorCode.CAN_NOT_CALC_NEW_POSITIONS;
            }


        }//ends CalcNewPositions

        
        /// <summary>
        /// Parses the audio table of the source and fills the chunk and sample info
        /// </summary>
        /// <returns>State.ErrorCode</returns>
        private State.ErrorCode ConfigThreadModel()
        {
            if (videoUrl == null || videoUrl.Length <= 0)
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                parser = new AudioTableParser(videoUrl, trackID);
                State.ErrorCode errCode;
                // A parse error is passed through unchanged, while any ConfigThreads failure
                // becomes CAN_NOT_CONFIG_THREADS.
                if ((errCode = parser.ParseAudioTable()) != State.ErrorCode.ALL_RIGTH)
                {
                    return errCode;
                }

                if (ConfigThreads(parser) != 0)
                {
                    return State.ErrorCode.CAN_NOT_CONFIG_THREADS;
                }

                return State.ErrorCode.ALL_RIGTH;

            }
            catch (Exception)
            {
                return State.ErrorCode.CAN_NOT_CONFIG_THREADS;
            }
        }//ends ConfigThreadModel

        /// <summary>
        /// Takes the chunk offsets, chunk sizes and sample sizes from the parser
        /// </summary>
        /// 
        /// <param name="parser">parser with a parsed audio table</param>
        private int ConfigThreads(AudioTableParser parser)
        {
            // Returns 0 on success and 1 on any failure, without saying which step failed.
            if (parser == null)
            {
                return 1;
            }

            try
            {
                chunkCount = parser.GetChunkCount();
                if (chunkCount <= 0)
                {
                    return 1;
                }

                fileStartPos = new int[chunkCount];

                chunkOffsetArr = parser.GetChunkOffsetArray();
                if ((chunkOffsetArr == null) || (chunkOffsetArr.Count <= 0))
                {
                    return 1;
                }

                // Must come before CalcChunkSizeArray, which reads the per-chunk counts this call
                // stores inside the parser.
                samlesToChunkArr = parser.GetSampleCountInOneChunkArray();
                if ((samlesToChunkArr == null) || (samlesToChunkArr.Count <= 0))
                {
                    return 1;
                }

                chunkSizeArr = parser.CalcChunkSizeArray();
                if ((chunkSizeArr == null) || (chunkSizeArr.Count <= 0))
                {
                    return 1;
                }

                sampleSizesArr = parser.GetSampleSizeArray();
                if ((sampleSizesArr == null) || (sampleSizesArr.Count <= 0))
                {
                    return 1;
                }

                if (CalcTotalAudioSize(ref totalAudioSize) != 0)
                {
                    return 1;
                }

                // Each chunk offset must pair with one computed size. The counts differ when the
                // 'stsc' runs reach past the number of 'stco' offsets.
                if (chunkOffsetArr.Count != chunkSizeArr.Count)
                {
                    return 1;
                }

                sampleCount = parser.GetSampleCount();
                if (sampleCount <= 0)
                {
                    return 1;
                }

                if (CalcNewPositions() != State.ErrorCode.ALL_RIGTH)
                {
                    return 1;
                }

                return 0;

            }
            catch (Exception)
            {
                return 1;
            }
            
        }//ends ConfigThreads

        /// <summary>
        /// Adds every chunk size into size and returns 0. It returns 1, leaving size unchanged,
        /// when the parser or chunk sizes are missing, and sets size to 0 if the sum throws.
        /// </summary>
        private int CalcTotalAudioSize(ref int size)
        {
            if ((parser == null) || (chunkSizeArr == null) || (chunkSizeArr.Count <= 0))
            {
                return 1;
            }

            try
            {
                size = 0;
                foreach (int i in chunkSizeArr)
                {
                    size = size + i;
                }

                return 0;
            }
            catch (Exception)
            {
                size = 0;
                return 1;
            }

        }//ends CalcTotalAudioSize

        /// <summary>
        /// Returns false when parsing or configuration fails, but fullFileSize is still computed
        /// from whatever totalAudioSize holds.
        /// </summary>
        public bool Open()
        {
            bool res = true;

            try
            {

                
                State.ErrorCode err = ConfigThreadModel();

                if (err != State.ErrorCode.ALL_RIGTH)
                {
                    res = false;
                }

                // Divides by 1024.0 and truncates, so 2,500,000 bytes gives 2441.4, stored as
                // 2441.
                fullFileSize = (int)(totalAudioSize / 1024.0);

            }
            catch (Exception)
            {
                res = false;
            }

            return res;
        }
    }//ends class
}
