/*
 * Reads, writes and deletes typed named values of a registry key. The providers here call Open,
 * read-only, before reading and call Close afterwards. Each getter takes a default value, which
 * those callers pass as null or empty so they can tell when a value is absent.
 */
namespace MigrationTool.Utils
{
    public interface IRegedit
    {
        void Open(bool writable);
        void Close();
        void SetValue(string name, int value);
        void SetValue(string name, double value);
        void SetValue(string name, long value);
        void SetValue(string name, string value);
        void SetValue(string name, bool value);
        int GetValue(string name, int defaultValue);
        double GetValue(string name, double defaultValue);
        long GetValue(string name, long defaultValue);
        string GetValue(string name, string defaultValue);
        bool GetValue(string name, bool defaultValue);
        void DeleteValue(string name);
        bool KeyExists(string name);
    }
}
