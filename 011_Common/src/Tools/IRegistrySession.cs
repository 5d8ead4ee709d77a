namespace Common.Tools
{
    public interface IRegistrySession : IReadonlyRegistrySession
    {
        void SetValue(string name, int value);
        void SetValue(string name, long value);
        void SetValue(string name, string value);
        void SetValue(string name, bool value);
        void DeleteValue(string name);
    }
}
