/*
 * Per-track download details: track type and number, plus demux data whose sample-size list stays
 * null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace AlvaLin
{
    public sealed class TrackDownloadInfo
    {
        public FM_TrackType TrackType { get; set; }
        public UInt32 TrackNumber { get; set; }
        public DemuxInfoType DemuxInfo { get; set; }

        public TrackDownloadInfo()
        {
            DemuxInfo = new DemuxInfoType();
        }

        public class DemuxInfoType
        {
            public List<Int32> SampleSizeInfo { get; set; }
        }
    }
}
