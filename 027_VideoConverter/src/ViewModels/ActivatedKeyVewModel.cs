/*
 * Immutable view model that carries a title and a key string, both set once in the constructor.
 */
using Common.ViewModels;

namespace VideoConverter.ViewModels
{
    public class ActivatedKeyVewModel : ViewModelBase
    {
        public ActivatedKeyVewModel(string title, string key)
        {
            Title = title;
            Key = key;
        }

        public string Title { get; }
        public string Key { get; }
    }
}
