using System;

namespace Common.Interfaces
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}
