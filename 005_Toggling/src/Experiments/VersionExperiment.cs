namespace Toggling.Experiments
{
    /// <summary>
    /// The variant saved under the experiment's name, or, when none is saved, one rolled by the croupier and
    /// saved together with the experiment's current version. Version is the version the variant was rolled in.
    /// </summary>
    public abstract class VersionExperiment<T> : IExperiment<T> where T : struct
    {
        readonly string _name;
        readonly string _currentVersion;
        readonly ExperimentVariants<T> _variants;
        readonly ICroupier<T> _croupier;
        readonly IVariantStorage _storage;
        readonly VariantConverter<T> _converter;
        bool _isLoaded;
        T _variant;
        string _version;

        protected VersionExperiment(string name, string currentVersion, ExperimentVariants<T> variants, ICroupier<T> croupier, IVariantStorage storage, VariantConverter<T> converter)
        {
            _name = name;
            _currentVersion = currentVersion;
            _variants = variants;
            _croupier = croupier;
            _storage = storage;
            _converter = converter;
        }

        public T Variant
        {
            get
            {
                Load();
                return _variant;
            }
        }

        public string Version
        {
            get
            {
                Load();
                return _version;
            }
        }

        string VersionKey => _name + "Version";

        void Load()
        {
            if (_isLoaded) return;

            if (_storage.ValueExists(_name) && _converter.TryParse(_storage.Load(_name), out _variant))
            {
                _version = _storage.ValueExists(VersionKey) ? _storage.Load(VersionKey) : string.Empty;
            }
            else
            {
                _variant = _croupier.RollTheDice(_variants.All);
                _version = _currentVersion;
                _storage.Save(_name, _converter.ToValue(_variant));
                _storage.Save(VersionKey, _version);
            }

            _isLoaded = true;
        }
    }
}
