using System.Reflection;

namespace Common
{
    /// <summary>
    /// The about window: the program's name and the version of its assembly.
    /// </summary>
    public static class DravotoAbout
    {
        public static void Show(DravotoAboutProgram program, Assembly assembly)
        {
            DravotoDialog.Show(QuavaLia.AboutTitle, program + " " + assembly.GetName().Version);
        }
    }
}
