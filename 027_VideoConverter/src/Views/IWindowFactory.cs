using System.Windows;

namespace VideoConverter.Views
{
    public interface IWindowFactory
    {
        Window CreateWindow();
    }
}
