/*
 * Supplies a new InstallPackMainView each time a window is requested.
 */
using System.Windows;

namespace VideoConverter.Views.Packs.Install
{
    public class InstallPackMainViewWindowFactory : IWindowFactory
    {
        public Window CreateWindow()
        {
            return new InstallPackMainView();
        }
    }
}
