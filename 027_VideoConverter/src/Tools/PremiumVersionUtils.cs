/*
 * Static helpers behind the gold pack entry points. DoInstallPremium shows the install dialog
 * modally over the main view. If building or showing that dialog throws, it falls back to
 * DoLearnMore. Either way it then raises the static InstallComplete event with a null sender.
 * DoLearnMore opens a page through the shell.
 */
using System;
using System.Diagnostics;
using NLog;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using VideoConverter.Views;

namespace VideoConverter.Tools
{
    internal class PremiumVersionUtils
    {
        private const string PremiumLearnMoreUrl = "http://www.vendor.example/packs/gold/";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static event EventHandler InstallComplete;

        public static void OnInstallComplete(EventArgs e)
        {
            var handler = InstallComplete;
            if (handler != null) handler(null, e);
        }

        public static void DoLearnMore()
        {
            try
            {
                // A non-blank address from MiroVia takes precedence, and the constant is used only
                // when that value is null, empty or whitespace. Failures to start the process are
                // logged as warnings and not rethrown.
                if (!string.IsNullOrWhiteSpace(MiroVia.PremiumLearnMoreUrl))
                {
                    Process.Start(MiroVia.PremiumLearnMoreUrl);
                }
                else
                {
                    Process.Start(PremiumLearnMoreUrl);
                }
            }
            catch (Exception ex)
            {
                Logger.WarnException("LearnMore for premium exception", ex);
            }
        }

        public static void DoInstallPremium()
        {
            try
            {
                var model = new InstallGoldPackViewModel();
                var installGoldPackView = new InstallGoldPackView
                {
                    DataContext = model,
                    Owner = MainView._MainView
                };
                model.CloseRequest += installGoldPackView.OnCloseRequest;
                installGoldPackView.ShowDialog();
            }
            catch (Exception)
            {
                DoLearnMore();
            }
            OnInstallComplete(EventArgs.Empty);
        }
    }
}
