// Stand-in for the engine's FMMediaSourceLib COM library: the cut list of a source; maps times between the source and the cut result.
using System.Collections.Generic;
using System.Linq;

namespace FMMediaSourceLib
{
    public class DeleteIntervalClass : DeleteInterval
    {
        readonly List<(long Start, long End)> _intervals = new List<(long, long)>();

        public IEnumerable<(long Start, long End)> Intervals { get { return _intervals.OrderBy(i => i.Start); } }

        public void AddInterval(long timeStart, long timeEnd) { _intervals.Add((timeStart, timeEnd)); }

        public DeleteInterval CreateCopy()
        {
            var copy = new DeleteIntervalClass();
            copy._intervals.AddRange(_intervals);
            return copy;
        }

        public int UndoCount() { return _intervals.Count; }

        System.IntPtr[] _arrays = new System.IntPtr[3];

        /// <summary>
        /// The time line as segments: each entry's begin time and flag (0 = cut, 1 = kept) run to the next entry's begin time.
        /// The three pointers receive arrays the source owns until the next call.
        /// </summary>
        public void GetIntervals(out int count, System.IntPtr isExcept, System.IntPtr beginTimes, System.IntPtr endTimes)
        {
            var cuts = new List<(long Start, long End)>();
            foreach (var interval in Intervals)
            {
                if (cuts.Count > 0 && cuts[cuts.Count - 1].End >= interval.Start)
                    cuts[cuts.Count - 1] = (cuts[cuts.Count - 1].Start, System.Math.Max(cuts[cuts.Count - 1].End, interval.End));
                else
                    cuts.Add(interval);
            }
            var entries = new List<(long Begin, int Kept)>();
            if (cuts.Count > 0 && cuts[0].Start > 0)
                entries.Add((0, 1));
            foreach (var cut in cuts)
            {
                entries.Add((cut.Start, 0));
                entries.Add((cut.End, 1));
            }
            count = entries.Count;
            foreach (var array in _arrays)
                System.Runtime.InteropServices.Marshal.FreeHGlobal(array);
            _arrays = new[]
            {
                System.Runtime.InteropServices.Marshal.AllocHGlobal(4 * count + 4),
                System.Runtime.InteropServices.Marshal.AllocHGlobal(8 * count + 8),
                System.Runtime.InteropServices.Marshal.AllocHGlobal(8 * count + 8)
            };
            for (int i = 0; i < count; i++)
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(_arrays[0], 4 * i, entries[i].Kept);
                System.Runtime.InteropServices.Marshal.WriteInt64(_arrays[1], 8 * i, entries[i].Begin);
                System.Runtime.InteropServices.Marshal.WriteInt64(_arrays[2], 8 * i, i + 1 < count ? entries[i + 1].Begin : entries[i].Begin);
            }
            System.Runtime.InteropServices.Marshal.WriteIntPtr(isExcept, _arrays[0]);
            System.Runtime.InteropServices.Marshal.WriteIntPtr(beginTimes, _arrays[1]);
            System.Runtime.InteropServices.Marshal.WriteIntPtr(endTimes, _arrays[2]);
        }

        public long Source2Result(long time)
        {
            long result = time;
            foreach (var interval in Intervals)
            {
                if (time <= interval.Start)
                    break;
                result -= System.Math.Min(time, interval.End) - interval.Start;
            }
            return result;
        }

        public long Result2Source(long time)
        {
            long source = time;
            foreach (var interval in Intervals)
            {
                if (source < interval.Start)
                    break;
                source += interval.End - interval.Start;
            }
            return source;
        }
    }
}
