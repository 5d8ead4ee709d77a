using Common.Tools;

namespace Common.Advertising
{
    /// <summary>
    /// The showings of an advertisement, counted under a name in the program's registry key.
    /// </summary>
    public class AdvertisingShowCounter : IAdvertisingShowCounter
    {
        private readonly IRegedit _regedit;
        private readonly string _name;

        public AdvertisingShowCounter(IRegedit regedit, string name)
        {
            _regedit = regedit;
            _name = name;
        }

        public bool IsShowsLessThan(int count)
        {
            return _regedit.GetValue(_name, 0) < count;
        }

        public void Increment()
        {
            _regedit.SetValue(_name, _regedit.GetValue(_name, 0) + 1);
        }

        public void Delete()
        {
            _regedit.DeleteValue(_name);
        }
    }
}
