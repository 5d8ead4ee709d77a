using System;

namespace Common.Tools
{
    public interface IReadonlyRegistrySession : IDisposable
    {
        bool KeyExists(string name);
        string[] GetAllValues();
        int GetValue(string name, int defaultValue);
        long GetValue(string name, long defaultValue);
        string GetValue(string name, string defaultValue);
        bool GetValue(string name, bool defaultValue);
    }
}
