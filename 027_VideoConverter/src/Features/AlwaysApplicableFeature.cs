/*
 * An IBusinessFeature whose IsApplicable returns true on every call.
 */
using Common.Features;

namespace VideoConverter.Features
{
    public class AlwaysApplicableFeature : IBusinessFeature
    {
        public bool IsApplicable()
        {
            return true;
        }
    }
}
