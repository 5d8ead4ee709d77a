/*
 * Wraps one registry key path under either the current-user or the local-machine hive, with typed
 * reads and writes. After Open it holds a handle in Reading or Editing state and every call uses
 * that handle. In Null state each call opens the key, acts and closes it again. Writes made in
 * Reading state open a writable handle just for the write and then reopen a read-only one. Reads
 * return the supplied default when the key or value is absent, but cast the stored value directly,
 * so the stored kind must match the overload. A static helper separately searches the uninstall
 * lists for an application.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Win32;


namespace MigrationTool.Utils
{
    [ExcludeFromCodeCoverage]
    public class Regedit : IRegedit
    {
        private readonly string _regPath;
        private readonly RegistryKey _baseRegistryKey;
        private RegistryKey _registryKey;
        private State _state;

        /// <summary>
        /// Null means no handle is held; Editing and Reading mean Open was called with writable
        /// true or false.
        /// </summary>
        enum State
        {
            Null,
            Editing,
            Reading
        }

        /// <summary>
        /// For the current-user hive the key is created if missing, and its handle is closed
        /// straight away. For the local-machine hive nothing is created, so reads of an absent key
        /// fall back to their defaults.
        /// </summary>
        public Regedit(string regPath, RegistryHive registryHive = RegistryHive.CurrentUser)
        {
            _regPath = regPath;
            if (registryHive == RegistryHive.CurrentUser)
            {
                _baseRegistryKey = Registry.CurrentUser;
                _registryKey = Registry.CurrentUser.CreateSubKey(_regPath);
            }
            else
            {
                _baseRegistryKey = Registry.LocalMachine;
            }

            _registryKey?.Close();
            _state = State.Null;
        }

        /// <summary>
        /// Any earlier handle is closed before the new one is opened. The state records whether the
        /// held handle is writable.
        /// </summary>
        public void Open(bool writable)
        {
            if (_registryKey != null)
            {
                _registryKey.Close();
                _registryKey = null;
            }
            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, @writable);
            _state = writable ? State.Editing : State.Reading;
        }

        /// <summary>
        /// Closing returns the wrapper to per-call mode.
        /// </summary>
        public void Close()
        {
            if (_registryKey != null)
            {
                _registryKey.Close();
                _registryKey = null;
            }

            _state = State.Null;
        }

        public void SetValue(string name, int value)
        {
            // An empty name is ignored here. The string overload rejects only null, so there an
            // empty name writes the key's default value.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (_state == State.Editing)
            {
                _registryKey.SetValue(name, value, RegistryValueKind.DWord);
            }
            else
            {
                // Outside Editing, a writable handle is opened just for this write. If the key
                // does not exist, the write is skipped without error.
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    _registryKey.SetValue(name, value, RegistryValueKind.DWord);
                    _registryKey.Close();
                    // In Reading state a read-only handle is reopened so later reads keep using a
                    // held key.
                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }

        public void SetValue(string name, long value)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // Longs are stored as QWORD, which GetValue(string, long) expects.
            if (_state == State.Editing)
            {
                _registryKey.SetValue(name, value, RegistryValueKind.QWord);
            }
            else
            {
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    _registryKey.SetValue(name, value, RegistryValueKind.QWord);
                    _registryKey.Close();
                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }

        public void SetValue(string name, string value)
        {
            if (value == null || name == null)
            {
                return;
            }
            
            if (_state == State.Editing)
            {
                _registryKey.SetValue(name, value, RegistryValueKind.String);
            }
            else
            {
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    _registryKey.SetValue(name, value, RegistryValueKind.String);
                    _registryKey.Close();
                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other writers this overload has no name check and swallows any failure, so
        /// callers get no signal that nothing was stored.
        /// </summary>
        public void SetValue(string name, byte[] value)
        {
            if (_state == State.Editing)
            {
                try
                {
                    _registryKey.SetValue(name, value, RegistryValueKind.Binary);
                }
                catch (Exception) { }
            }
            else
            {
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    try
                    {
                        _registryKey.SetValue(name, value, RegistryValueKind.Binary);
                    }
                    catch (Exception) { return; }
                    finally
                    {
                        _registryKey.Close();
                    }

                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }
        
        public void SetValue(string name, bool value)
        {
            if (name == null)
            {
                return;
            }
            
            if (_state == State.Editing)
            {
                // Booleans are stored as DWORD 1 or 0, which matches what GetValue(string, bool)
                // reads.
                _registryKey.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            }
            else
            {
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    _registryKey.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
                    _registryKey.Close();
                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }

        /// <summary>
        /// Doubles are stored as text through ToString in the current culture. GetValue(string,
        /// double) parses them back with the current culture, so writer and reader must run under
        /// matching cultures.
        /// </summary>
        public void SetValue(string name, double value)
        {
            if (_state == State.Editing)
            {
                _registryKey.SetValue(name, value, RegistryValueKind.String);
            }
            else
            {
                _registryKey = _baseRegistryKey.OpenSubKey(_regPath, true);
                if (_registryKey != null)
                {
                    _registryKey.SetValue(name, value, RegistryValueKind.String);
                    _registryKey.Close();
                    if (_state == State.Reading)
                    {
                        _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
                    }
                }
            }
        }
        
        public int GetValue(string name, int defaultValue)
        {
            if (name == null)
            {
                return defaultValue;
            }
            
            if (_state != State.Null)
            {
                // The stored value must be a DWORD, or the cast throws InvalidCastException. The
                // default is boxed as int, so a missing value casts cleanly.
                return (int)_registryKey.GetValue(name, defaultValue);
            }
            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                var result = (int)_registryKey.GetValue(name, defaultValue);
                _registryKey.Close();
                return result;
            }
            return defaultValue;
        }

        public long GetValue(string name, long defaultValue)
        {
            if (name == null)
            {
                return defaultValue;
            }
            
            if (_state != State.Null)
            {
                // The default is boxed as long, so a missing value casts cleanly. A stored DWORD,
                // however, does not unbox to long and throws.
                return (long)_registryKey.GetValue(name, defaultValue);
            }

            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                var result = (long)_registryKey.GetValue(name, defaultValue);
                _registryKey.Close();
                return result;
            }
            return defaultValue;
        }
        
        public string GetValue(string name, string defaultValue)
        {
            if (name == null)
            {
                return defaultValue;
            }
            
            if (_state != State.Null)
            {
                // A stored value that is not a string makes this cast throw.
                return (string)_registryKey.GetValue(name, defaultValue);
            }

            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                var result = (string)_registryKey.GetValue(name, defaultValue);
                _registryKey.Close();
                return result;
            }
            return defaultValue;
        }

        public byte[] GetValue(string name, byte[] defaultValue)
        {
            // Only the per-call path below catches read errors; with a held handle a wrong stored
            // kind throws.
            if (_state != State.Null)
            {
                return (byte[])_registryKey.GetValue(name, defaultValue);   
            }

            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                byte[] result;
                try
                {
                    result = (byte[])_registryKey.GetValue(name, defaultValue);
                }
                catch (Exception) { result = defaultValue; }
                finally
                {
                    _registryKey.Close();
                }
                return result;
            }
            return defaultValue;
        }

        public double GetValue(string name, double defaultValue)
        {
            if (_state != State.Null)
            {
                double result;
                // A missing value is read back as the default's text, so a default of 1.5 returns
                // 1.5. Text that does not parse returns NaN rather than the default.
                if (!double.TryParse((string)_registryKey.GetValue(name, defaultValue.ToString()), out result))
                {
                    return double.NaN;
                }
                return result;
            }

            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                double value;
                var result = double.TryParse((string)_registryKey.GetValue(name, defaultValue.ToString()), out value);
                _registryKey.Close();
                if (!result)
                {
                    return double.NaN;
                }
                return value;
            }
            // When the key itself is absent the result is NaN, not defaultValue.
            return double.NaN;
        }

        public bool KeyExists(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            // KeyExists needs a handle held through Open. It checks for a value with this name,
            // not for a subkey.
            if( _state == State.Null )
            {
                throw new InvalidOperationException();
            }
            return _registryKey.GetValue(name) != null;
        }

        public bool GetValue(string name, bool defaultValue)
        {
            if (name == null)
            {
                return defaultValue;
            }
            
            if (_state != State.Null)
            {
                // Any non-zero DWORD reads as true. A default of true is passed as 1, so a missing
                // value stays true.
                return (int)_registryKey.GetValue(name, defaultValue ? 1 : 0) != 0;
            }

            _registryKey = _baseRegistryKey.OpenSubKey(_regPath, false);
            if (_registryKey != null)
            {
                var result = (int)_registryKey.GetValue(name, defaultValue ? 1 : 0)!=0;
                _registryKey.Close();
                return result;
            }
            return defaultValue;
        }

        public void DeleteValue(string name)
        {
            if (name == null)
            {
                return;
            }

            if (_state == State.Editing)
            {
                // RegistryKey.DeleteValue throws ArgumentException when the value does not exist.
                _registryKey.DeleteValue(name);
                return;
            }

            // A separate local handle is used here, so the wrapper's state and held key are left
            // untouched.
            var key = _baseRegistryKey.OpenSubKey(_regPath, true);
            if (key != null)
            {
                key.DeleteValue(name);
                key.Close();
            }
        }

        /// <summary>
        /// Checks both the native and the 32-bit Wow6432Node uninstall lists under the local
        /// machine and returns true on the first match.
        /// </summary>
        public static bool IsApplicationInstalled(string appName)
        {
            if (SearchForAppInRegistryPath(appName,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                return true;
            if (SearchForAppInRegistryPath(appName,
                @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"))
                return true;

            return false;
        }

        private static bool SearchForAppInRegistryPath(string appName, string registryKey)
        {
            var key = Registry.LocalMachine.OpenSubKey(registryKey);
            if (key != null)
            {
                // A subkey matches when its DisplayName is a string containing appName. The
                // comparison is ordinal and case-sensitive, and a DisplayName that is not a string
                // counts as no match.
                if (key.GetSubKeyNames().Select(keyName => key.OpenSubKey(keyName))
                    .Select(subkey => subkey.GetValue("DisplayName") as string)
                    .Any(displayName => displayName != null && displayName.Contains(appName))) return true;

                key.Close();
            }
            return false;
        }
    }
}
