using System;
using Microsoft.Win32;

namespace Common.Tools
{
    /// <summary>
    /// One key under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE. Sessions keep the key open until
    /// disposed; outside Open/Close each read or write opens and closes the key itself.
    /// </summary>
    public class Regedit : IRegedit
    {
        private readonly string _regPath;
        private readonly RegistryKey _baseRegistryKey;
        private RegistrySession _openSession;

        public Regedit(string regPath) : this(Hive.CurrentUser, regPath)
        {
        }

        public Regedit(Hive hive, string regPath)
        {
            _regPath = regPath;
            if (hive == Hive.CurrentUser)
            {
                _baseRegistryKey = Registry.CurrentUser;
                // The user's key is created up front, so later writes find it.
                Registry.CurrentUser.CreateSubKey(_regPath)?.Close();
            }
            else
            {
                _baseRegistryKey = Registry.LocalMachine;
            }
        }

        public IRegistrySession OpenSession()
        {
            return new RegistrySession(_baseRegistryKey.OpenSubKey(_regPath, true));
        }

        public IReadonlyRegistrySession OpenReadonlySession()
        {
            return new RegistrySession(_baseRegistryKey.OpenSubKey(_regPath, false));
        }

        public void Open(bool writable)
        {
            Close();
            _openSession = new RegistrySession(_baseRegistryKey.OpenSubKey(_regPath, writable));
        }

        public void Close()
        {
            _openSession?.Dispose();
            _openSession = null;
        }

        public void SetValue(string name, int value) => Write(s => s.SetValue(name, value));
        public void SetValue(string name, long value) => Write(s => s.SetValue(name, value));
        public void SetValue(string name, string value) => Write(s => s.SetValue(name, value));
        public void SetValue(string name, bool value) => Write(s => s.SetValue(name, value));
        public void DeleteValue(string name) => Write(s => s.DeleteValue(name));

        public int GetValue(string name, int defaultValue) => Read(s => s.GetValue(name, defaultValue));
        public long GetValue(string name, long defaultValue) => Read(s => s.GetValue(name, defaultValue));
        public string GetValue(string name, string defaultValue) => Read(s => s.GetValue(name, defaultValue));
        public bool GetValue(string name, bool defaultValue) => Read(s => s.GetValue(name, defaultValue));

        public bool KeyExists(string name) => Read(s => s.KeyExists(name));

        private T Read<T>(Func<IReadonlyRegistrySession, T> read)
        {
            if (_openSession != null)
            {
                return read(_openSession);
            }
            using (var session = OpenReadonlySession())
            {
                return read(session);
            }
        }

        private void Write(Action<IRegistrySession> write)
        {
            // A write outside Open(true) opens the key writable just for this call.
            using (var session = OpenSession())
            {
                write(session);
            }
        }
    }
}
