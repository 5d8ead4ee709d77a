using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.DravotoDialogs;

namespace Common.Services
{
    /// <summary>
    /// Navigator over a map from view model types to window factories, filled at the program's start.
    /// </summary>
    public class Navigator : INavigator
    {
        private readonly Dictionary<Type, Func<Window>> _windowFactories = new Dictionary<Type, Func<Window>>();
        private readonly List<Window> _openWindows = new List<Window>();

        public event Action<object> WindowShown;

        /// <summary>
        /// Maps a view model type (a class or an interface it implements) to the window that shows it.
        /// </summary>
        public void Register<TViewModel>(Func<Window> createWindow)
        {
            _windowFactories[typeof(TViewModel)] = createWindow;
        }

        public void NavigateTo(object viewModel)
        {
            var window = CreateWindow(viewModel);
            window.DataContext = viewModel;
            window.ContentRendered += (sender, args) => WindowShown?.Invoke(viewModel);
            window.Closed += (sender, args) => _openWindows.Remove(window);
            _openWindows.Add(window);
            DialogShowHelper.ShowWindowAsDialog(window);
        }

        public void CloseByInstance(object viewModel)
        {
            foreach (var window in _openWindows.Where(w => ReferenceEquals(w.DataContext, viewModel)).ToList())
                window.Close();
        }

        public void Close(object viewModel)
        {
            CloseByInstance(viewModel);
        }

        private Window CreateWindow(object viewModel)
        {
            var type = viewModel.GetType();
            var key = _windowFactories.Keys.FirstOrDefault(t => t == type)
                      ?? _windowFactories.Keys.FirstOrDefault(t => t.IsAssignableFrom(type));
            if (key == null)
                throw new InvalidOperationException("No window is registered for " + type.FullName);
            return _windowFactories[key]();
        }
    }
}
