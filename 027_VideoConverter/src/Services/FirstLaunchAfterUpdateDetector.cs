using Common.Tools;

namespace VideoConverter.Services
{
    /// <summary>
    /// Compares the running version with the one the last launch saved, then saves the running one.
    /// A first install has no saved version and is not an update.
    /// </summary>
    public class FirstLaunchAfterUpdateDetector : IFirstLaunchAfterUpdateDetector
    {
        private const string LastLaunchedVersionName = "LastLaunchedVersion";
        private readonly IRegedit _regedit;
        private readonly string _currentVersion;
        private bool? _isFirstLaunchAfterUpdate;

        public FirstLaunchAfterUpdateDetector(IRegedit regedit, string currentVersion)
        {
            _regedit = regedit;
            _currentVersion = currentVersion;
        }

        public bool IsFirstLaunchAfterUpdate()
        {
            if (_isFirstLaunchAfterUpdate == null)
            {
                string lastVersion = _regedit.GetValue(LastLaunchedVersionName, string.Empty);
                _isFirstLaunchAfterUpdate = lastVersion != string.Empty && lastVersion != _currentVersion;
                _regedit.SetValue(LastLaunchedVersionName, _currentVersion);
            }
            return _isFirstLaunchAfterUpdate.Value;
        }
    }
}
