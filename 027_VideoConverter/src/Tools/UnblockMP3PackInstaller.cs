/*
 * Adapts UnblockMP3Pack's static installer to IPackInstaller, always leaving owner at its default
 * null.
 */
using System;

using Common;

using ConverterCommon.Tools;

namespace VideoConverter.Tools
{
    class UnblockMP3PackInstaller : IPackInstaller
    {
        public void Install(Func<string,string> differentOriginEventActionStringBuilder)
        {
            UnblockMP3Pack.Install(differentOriginEventActionStringBuilder);
        }
    }
}
