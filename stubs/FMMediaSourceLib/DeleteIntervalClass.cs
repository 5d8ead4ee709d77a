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
