/*
 * Combines several IBusinessFeature checks into one check that holds only when every one of them
 * holds.
 */
using Common.Features;
using System.Linq;

namespace VideoConverter.Features
{
    public class BusinessFeaturesAccumulator : IBusinessFeature
    {
        private readonly IBusinessFeature[] _features;


        public BusinessFeaturesAccumulator(params IBusinessFeature[] features)
        {
            _features = features;
        }

        public bool IsApplicable()
        {
            // Stops at the first false result, and an empty list yields true.
            return _features.All(x => x.IsApplicable());
        }
    }
}
