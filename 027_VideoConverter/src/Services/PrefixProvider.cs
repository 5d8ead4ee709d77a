using ConverterCommon.Services;

namespace VideoConverter.Services
{
    /// <summary>
    /// The program's file name prefix: the tree names none, so the names stay as the user gives them.
    /// </summary>
    public class PrefixProvider : IPrefixProvider
    {
        public string GetFileNamePrefix()
        {
            return string.Empty;
        }
    }
}
