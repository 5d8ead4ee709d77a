using System;

namespace Common.Features
{
    public interface IBusinessFeatureActivationDateProvider
    {
        DateTime DateWhenFeatureWasActivated { get; }
    }
}
