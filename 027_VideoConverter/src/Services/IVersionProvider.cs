using System;

namespace VideoConverter.Services
{
    public interface IVersionProvider
    {
        Version GetVersion();
    }
}
