using System;

namespace Common.Tools
{
    /// <summary>
    /// Reads the environment from the EnvironmentName registry value; none means Production.
    /// </summary>
    public class EnvironmentProvider : IEnvironmentProvider
    {
        private const string EnvironmentNameString = "EnvironmentName";
        private readonly IRegedit _regeditCurrentUser;

        public EnvironmentProvider(IRegedit regeditCurrentUser)
        {
            _regeditCurrentUser = regeditCurrentUser;
        }

        public ApplicationEnvironment GetEnvironment()
        {
            ApplicationEnvironment result;
            var name = _regeditCurrentUser.GetValue(EnvironmentNameString, string.Empty);

            if (string.IsNullOrWhiteSpace(name))
            {
                return ApplicationEnvironment.Production;
            }

            if (Enum.TryParse(name, out result))
            {
                return result;
            }
            throw new FormatException($"EnvironmentName {name} is not correct");
        }
    }
}
