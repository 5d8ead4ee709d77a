using Common.Tools;

namespace Common.CustomDialogs
{
    public class DotNetFrameworkVersionChecker : IDotNetFrameworkVersionChecker
    {
        public static DotNetFrameworkVersionChecker Instance { get; } = new DotNetFrameworkVersionChecker();

        private DotNetFrameworkVersionChecker()
        {
        }
    }
}
