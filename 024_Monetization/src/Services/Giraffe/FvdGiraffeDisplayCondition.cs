/*
 * Adapts a Func<bool> into an IBusinessFeature; nothing is cached, so IsApplicable reruns the
 * delegate each time, and a null delegate fails only there.
 */
using System;
using Common.Features;

namespace Monetization.Services.Giraffe
{
    public class FvdGiraffeDisplayCondition : IBusinessFeature
    {
        private readonly Func<bool> _conditionsForDisplayGiraffe;

        public FvdGiraffeDisplayCondition(Func<bool> conditionsForDisplayGiraffe)
        {
            _conditionsForDisplayGiraffe = conditionsForDisplayGiraffe;
        }

        public bool IsApplicable()
        {
            return _conditionsForDisplayGiraffe();
        }
    }
}
