// Stand-in for TsRemux's BDStructure: remuxes the kept streams of a transport stream into a Blu-ray clip (BDMV/STREAM/<id>.m2ts).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace BDStructure
{
    public class Coordinator
    {
        const long ClockRate = 27000000;

        /// <summary>
        /// Copies the PAT, the PMT and the packets of pidsToKeep, each behind a 4-byte arrival time stamp taken from
        /// the last clock reference. Progress is reported with the time left as its state.
        /// </summary>
        public void StartMuxing(string outPath, BackgroundWorker worker, TsFileType type, List<ushort> pidsToKeep, TimeSpan ts, TimeSpan te,
            bool useAsync, bool processAudioHeaders, bool mlpToAc3, PesFile input, PesFile subtitles, TimeSpan offset, TimeSpan chapterLen,
            string id, uint duration)
        {
            string streamDir = Path.Combine(outPath, "BDMV", "STREAM");
            Directory.CreateDirectory(streamDir);
            var keep = new HashSet<ushort>(pidsToKeep) { 0, input.PmtPID };
            long pcr = input.FirstPcr < 0 ? 0 : input.FirstPcr;
            int lastPercent = -1;
            using (var output = File.Create(Path.Combine(streamDir, id + ".m2ts")))
            {
                foreach (var packet in input.Packets())
                {
                    if (worker != null && worker.CancellationPending)
                        return;
                    long packetPcr = PesFile.Pcr(packet);
                    if (packetPcr >= 0)
                        pcr = packetPcr;
                    if (!keep.Contains(PesFile.Pid(packet)))
                        continue;
                    uint ats = (uint)(pcr & 0x3FFFFFFF);
                    output.Write(new[] { (byte)(ats >> 24), (byte)(ats >> 16), (byte)(ats >> 8), (byte)ats }, 0, 4);
                    output.Write(packet, 0, packet.Length);

                    TimeSpan done = TimeSpan.FromTicks((pcr - Math.Max(input.FirstPcr, 0)) * TimeSpan.TicksPerSecond / ClockRate);
                    int percent = input.VideoLength.Ticks == 0 ? 0 : (int)(done.Ticks * 100 / input.VideoLength.Ticks);
                    if (worker != null && worker.WorkerReportsProgress && percent != lastPercent)
                    {
                        lastPercent = percent;
                        worker.ReportProgress(percent, input.VideoLength - done);
                    }
                }
            }
        }
    }
}
