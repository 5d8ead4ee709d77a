/*
 * Base for pack-install content view models. It holds the window size as change-notifying
 * properties and exposes a close command that calls an overridable hook.
 */
using System.Windows.Input;
using Common.ViewModels;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.Packs.Install
{
    public abstract class InstallPackContentViewModelBase : ViewModelBase
    {
        private int _windowWidth;

        private int _windowHeight;

        private ICommand _afterCloseCommand;

        protected InstallPackContentViewModelBase(int windowWidth, int windowHeight)
        {
            _windowWidth = windowWidth;

            _windowHeight = windowHeight;
        }

        public int WindowWidth
        {
            get { return _windowWidth; }
            set
            {
                // Equal values return early, so no PropertyChanged is raised for them.
                if (_windowWidth == value)
                {
                    return;
                }

                _windowWidth = value;
                OnPropertyChanged("WindowWidth");
            }
        }

        public int WindowHeight
        {
            get { return _windowHeight; }
            set
            {
                if (_windowHeight == value)
                {
                    return;
                }

                _windowHeight = value;
                OnPropertyChanged("WindowHeight");
            }
        }

        public ICommand AfterCloseCommand
        {
            // The command is created on first read and cached, so every read returns the same
            // instance. Its hook does nothing unless a derived class overrides it.
            get { return _afterCloseCommand ?? (_afterCloseCommand = new DelegateCommand(AfterCloseCommandExecute)); }
        }

        protected virtual void AfterCloseCommandExecute()
        {
        }
    }
}
