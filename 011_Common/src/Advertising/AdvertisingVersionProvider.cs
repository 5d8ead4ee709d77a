using Common.Tools;

namespace Common.Advertising
{
    /// <summary>
    /// The advertisement's version last seen, kept under a name in the program's registry key; an updated version is kept once saved.
    /// </summary>
    public class AdvertisingVersionProvider : IAdvertisingVersionProvider
    {
        private readonly IRegedit _regedit;
        private readonly string _name;
        private int _version;

        public AdvertisingVersionProvider(IRegedit regedit, string name)
        {
            _regedit = regedit;
            _name = name;
            _version = regedit.GetValue(name, 0);
        }

        public bool IsLess(int version)
        {
            return _regedit.GetValue(_name, 0) < version;
        }

        public void Update(int version)
        {
            _version = version;
        }

        public void Save()
        {
            _regedit.SetValue(_name, _version);
        }
    }
}
