/*
 * Contract for combining DeleteInterval values: AggregateFrom returns an aggregator for chaining,
 * and CreateDeleteInterval builds the resulting interval.
 */
using FMMediaSourceLib;

namespace VideoConverter.Tools
{
    public interface IDeleteIntervalAggregator
    {
        IDeleteIntervalAggregator AggregateFrom(DeleteInterval deleteInterval);
        DeleteInterval CreateDeleteInterval();
    }
}
