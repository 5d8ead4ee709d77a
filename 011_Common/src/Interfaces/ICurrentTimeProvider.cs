using System;

namespace Common.Interfaces
{
    public interface ICurrentTimeProvider
    {
        DateTime GetCurrentDateTime();
    }
}
