namespace Common.Tools
{
    public interface IProcessStarter
    {
        void StartProcess(string fileName);
    }
}
