using System;

namespace Common.Tools
{
    public interface IVersionProvider
    {
        Version GetVersion();
    }
}
