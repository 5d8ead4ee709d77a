/*
 * Shows the modal pack installation window and notifies listeners when it finishes. Install builds
 * the window's view model from a factory delegate and closes the window when activation completes.
 * If anything throws, it runs a fallback action, and on both paths it raises the static
 * InstallComplete event afterward.
 */
using System;
using System.Windows;
using NLog;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.Views.Packs.Install;

namespace VideoConverter.Tools
{
    public class Pack
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static event EventHandler InstallComplete;

        protected static void OnInstallComplete(EventArgs e)
        {
            var handler = InstallComplete;
            if (handler != null)
            {
                // The event is static, so the sender is null.
                handler(null, e);
            }
        }

        /// <summary>
        /// Process.Start opens the address; any failure is logged and not rethrown.
        /// </summary>
        protected static void LearnMore(string learnMoreUrl, string defaultLearnMoreUrl)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(learnMoreUrl))
                {
                    System.Diagnostics.Process.Start(learnMoreUrl);
                }
                else
                {
                    System.Diagnostics.Process.Start(defaultLearnMoreUrl);
                }
            }
            catch (Exception e)
            {
                _logger.WarnException("LearnMore() exception ", e);
            }
        }

        protected static void Install(Action onFailAction, Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, object owner)
        {
            try
            {
                var viewModel = new InstallPackMainViewModel(createInstallViewModelsFactory);
                // Without a Window owner, the main view is used as owner.
                var view = new InstallPackMainView
                {
                    DataContext = viewModel,
                    Owner = owner as Window ?? VideoConverter.Views.MainView._MainView,
                };
                viewModel.ActivationCompleted += view.CloseWindow;
                // ShowDialog blocks until the window closes, so InstallComplete fires only after
                // the dialog ends.
                view.ShowDialog();
            }
            catch (Exception)
            {
                onFailAction();
            }

            OnInstallComplete(EventArgs.Empty);
        }
    }
}
