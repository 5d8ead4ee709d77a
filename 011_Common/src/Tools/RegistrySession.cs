using Microsoft.Win32;

namespace Common.Tools
{
    /// <summary>
    /// One opened registry key; disposing closes it. A key that could not be opened reads as
    /// empty and ignores writes.
    /// </summary>
    internal class RegistrySession : IRegistrySession
    {
        private readonly RegistryKey _registryKey;

        public RegistrySession(RegistryKey registryKey)
        {
            _registryKey = registryKey;
        }

        public bool KeyExists(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || _registryKey == null)
            {
                return false;
            }
            return _registryKey.GetValue(name) != null;
        }

        /// <summary>
        /// The names of the key's values.
        /// </summary>
        public string[] GetAllValues()
        {
            return _registryKey?.GetValueNames() ?? new string[0];
        }

        public int GetValue(string name, int defaultValue)
        {
            return name == null || _registryKey == null ? defaultValue : (int)_registryKey.GetValue(name, defaultValue);
        }

        public long GetValue(string name, long defaultValue)
        {
            return name == null || _registryKey == null ? defaultValue : (long)_registryKey.GetValue(name, defaultValue);
        }

        public string GetValue(string name, string defaultValue)
        {
            return name == null || _registryKey == null ? defaultValue : (string)_registryKey.GetValue(name, defaultValue);
        }

        public bool GetValue(string name, bool defaultValue)
        {
            return name == null || _registryKey == null
                ? defaultValue
                : (int)_registryKey.GetValue(name, defaultValue ? 1 : 0) != 0;
        }

        public void SetValue(string name, int value)
        {
            if (string.IsNullOrEmpty(name)) return;
            _registryKey?.SetValue(name, value, RegistryValueKind.DWord);
        }

        public void SetValue(string name, long value)
        {
            if (string.IsNullOrEmpty(name)) return;
            _registryKey?.SetValue(name, value, RegistryValueKind.QWord);
        }

        public void SetValue(string name, string value)
        {
            if (value == null || name == null) return;
            _registryKey?.SetValue(name, value, RegistryValueKind.String);
        }

        public void SetValue(string name, bool value)
        {
            if (name == null) return;
            _registryKey?.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
        }

        public void DeleteValue(string name)
        {
            if (name == null) return;
            _registryKey?.DeleteValue(name, false);
        }

        public void Dispose()
        {
            _registryKey?.Close();
        }
    }
}
