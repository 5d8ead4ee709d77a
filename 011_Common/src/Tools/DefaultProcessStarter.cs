using System.Diagnostics;

namespace Common.Tools
{
    public class DefaultProcessStarter : IProcessStarter
    {
        public void StartProcess(string fileName)
        {
            Process.Start(fileName);
        }
    }
}
