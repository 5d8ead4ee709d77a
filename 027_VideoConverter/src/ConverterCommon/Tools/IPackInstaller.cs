using System;

namespace ConverterCommon.Tools
{
    public interface IPackInstaller
    {
        void Install(Func<string, string> differentOriginEventActionStringBuilder);
    }
}
