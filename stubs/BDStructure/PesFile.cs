// Stand-in for TsRemux's BDStructure: reads an MPEG transport stream's program map and length from its clock references.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace BDStructure
{
    public class PesFile
    {
        public const int PacketSize = 188;
        const long ClockRate = 27000000;

        Stream _stream;

        public int FrameRate { get; private set; }
        public ushort PmtPID { get; private set; }
        public StreamInfo[] StreamInfos { get; private set; }
        public TimeSpan VideoLength { get; private set; }
        internal int Stride { get; private set; }
        internal long FirstPcr { get; private set; } = -1;
        internal long LastPcr { get; private set; } = -1;

        /// <summary>
        /// Opens a .ts (188-byte packets) or .m2ts (192-byte packets) file and reads its PAT, PMT and first and last PCR.
        /// </summary>
        public static PesFile OpenFile(string path, bool useAsync, BackgroundWorker openWorker, int frameRate)
        {
            var file = new PesFile { _stream = File.OpenRead(path), FrameRate = frameRate };
            file.Stride = file.DetectStride();
            if (file.Stride == 0)
            {
                file.CloseFile();
                throw new FormatException("Not an MPEG transport stream: " + path);
            }
            file.ReadTables();
            return file;
        }

        public void CloseFile()
        {
            _stream?.Dispose();
            _stream = null;
        }

        /// <summary>
        /// Yields each 188-byte packet from the start of the file.
        /// </summary>
        internal IEnumerable<byte[]> Packets()
        {
            _stream.Position = 0;
            var buffer = new byte[Stride];
            while (_stream.Read(buffer, 0, Stride) == Stride)
            {
                var packet = new byte[PacketSize];
                Array.Copy(buffer, Stride - PacketSize, packet, 0, PacketSize);
                if (packet[0] == 0x47)
                    yield return packet;
            }
        }

        internal static ushort Pid(byte[] packet) { return (ushort)(((packet[1] & 0x1F) << 8) | packet[2]); }

        /// <summary>
        /// The PCR of a packet in 27 MHz ticks, or -1 when it carries none.
        /// </summary>
        internal static long Pcr(byte[] packet)
        {
            if ((packet[3] & 0x20) == 0 || packet[4] < 7 || (packet[5] & 0x10) == 0)
                return -1;
            long b = ((long)packet[6] << 25) | ((long)packet[7] << 17) | ((long)packet[8] << 9) | ((long)packet[9] << 1) | ((long)packet[10] >> 7);
            long ext = ((packet[10] & 1) << 8) | packet[11];
            return b * 300 + ext;
        }

        int DetectStride()
        {
            var head = new byte[192 * 3];
            _stream.Position = 0;
            int read = _stream.Read(head, 0, head.Length);
            foreach (int stride in new[] { PacketSize, 192 })
            {
                int offset = stride - PacketSize;
                if (read >= stride * 2 + offset + 1 && head[offset] == 0x47 && head[stride + offset] == 0x47)
                    return stride;
            }
            return 0;
        }

        static byte[] Section(byte[] packet)
        {
            int start = 4;
            if ((packet[3] & 0x20) != 0)
                start += 1 + packet[4];
            start += 1 + packet[start];
            var section = new byte[PacketSize - start];
            Array.Copy(packet, start, section, 0, section.Length);
            return section;
        }

        void ReadTables()
        {
            var streams = new List<StreamInfo>();
            bool pmtRead = false;
            foreach (var packet in Packets())
            {
                ushort pid = Pid(packet);
                bool unitStart = (packet[1] & 0x40) != 0;
                if (pid == 0 && unitStart && PmtPID == 0)
                {
                    var pat = Section(packet);
                    PmtPID = (ushort)(((pat[10] & 0x1F) << 8) | pat[11]);
                }
                else if (PmtPID != 0 && pid == PmtPID && unitStart && !pmtRead)
                {
                    var pmt = Section(packet);
                    int sectionEnd = Math.Min(3 + (((pmt[1] & 0x0F) << 8) | pmt[2]) - 4, pmt.Length);
                    int i = 12 + (((pmt[10] & 0x0F) << 8) | pmt[11]);
                    while (i + 5 <= sectionEnd)
                    {
                        streams.Add(new StreamInfo(pmt[i], (ushort)(((pmt[i + 1] & 0x1F) << 8) | pmt[i + 2])));
                        i += 5 + (((pmt[i + 3] & 0x0F) << 8) | pmt[i + 4]);
                    }
                    pmtRead = true;
                }
                long pcr = Pcr(packet);
                if (pcr >= 0)
                {
                    if (FirstPcr < 0)
                        FirstPcr = pcr;
                    LastPcr = pcr;
                }
            }
            StreamInfos = pmtRead ? streams.ToArray() : null;
            VideoLength = FirstPcr < 0 ? TimeSpan.Zero : TimeSpan.FromTicks((LastPcr - FirstPcr) * TimeSpan.TicksPerSecond / ClockRate);
        }
    }
}
