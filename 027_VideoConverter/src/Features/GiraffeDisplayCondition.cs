/*
 * Turns a caller-supplied flag into a feature check that holds only while that flag is false.
 */
using System;
using Common.Features;

namespace VideoConverter.Features
{
    public class GiraffeDisplayCondition : IBusinessFeature
    {
        private readonly Func<bool> _getIsWrappingPackActivated;

        public GiraffeDisplayCondition(Func<bool> getIsWrappingPackActivated)
        {
            _getIsWrappingPackActivated = getIsWrappingPackActivated;
        }

        public bool IsApplicable()
        {
            // The delegate runs on each call, so the result follows the flag's current value.
            return !_getIsWrappingPackActivated.Invoke();
        }
    }
}
