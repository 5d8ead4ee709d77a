namespace Common.Tools
{
    public interface IRegedit
    {
        IRegistrySession OpenSession();
        IReadonlyRegistrySession OpenReadonlySession();
        void Open(bool writable);
        void Close();
        void SetValue(string name, int value);
        void SetValue(string name, long value);
        void SetValue(string name, string value);
        void SetValue(string name, bool value);
        int GetValue(string name, int defaultValue);
        long GetValue(string name, long defaultValue);
        string GetValue(string name, string defaultValue);
        bool GetValue(string name, bool defaultValue);
        void DeleteValue(string name);
        bool KeyExists(string name);
    }
}
