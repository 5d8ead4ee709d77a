using Common.Tools;
using Toggling.Experiments;

namespace Common.Experiments.Tools
{
    /// <summary>
    /// Keeps each experiment's variant as a string value of the program's registry key.
    /// </summary>
    public class RegistryBasedVariantStorage : IVariantStorage
    {
        private readonly IRegedit _regedit;

        public RegistryBasedVariantStorage(IRegedit regedit)
        {
            _regedit = regedit;
        }

        public bool ValueExists(string key)
        {
            using (var session = _regedit.OpenReadonlySession())
                return session.KeyExists(key);
        }

        public string Load(string key)
        {
            using (var session = _regedit.OpenReadonlySession())
                return session.GetValue(key, string.Empty);
        }

        public void Save(string key, string value)
        {
            using (var session = _regedit.OpenSession())
                session.SetValue(key, value);
        }
    }
}
