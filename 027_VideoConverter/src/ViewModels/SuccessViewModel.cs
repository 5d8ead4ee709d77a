using System.Windows;
using System.Windows.Media.Imaging;
using Common;

namespace VideoConverter.ViewModels
{
    public class SuccessViewModel : ViewModelBase
    {
        public BitmapImage IconSource
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// Private; instances are created only through Show.
        /// </summary>
        SuccessViewModel()
        {
            IconSource = DravotoDialog.GetIcon(DravotoDialogIcon.Success);
        }

        /// <summary>
        /// Shows a modal success message owned by the active window, so it appears over the dialog
        /// that finished.
        /// </summary>
        public static void Show(string title)
        {
            var vm = new SuccessViewModel();
            vm.Title = title;
            var view = new VideoConverter.Views.SuccessView();
            bool isActiveWindow = false;
            // With one window there is no other owner to pick, and the message opens unowned.
            if (Application.Current.Windows.Count > 1)
            {
                Window owner = Application.Current.MainWindow;
                foreach (Window win in Application.Current.Windows)
                {
                    if (win.IsActive)
                    {
                        owner = win;
                        isActiveWindow = true;
                        break;
                    }
                }
                if (!isActiveWindow)
                {
                    // With no active window the second-last window is used, the one that was open
                    // before this message's own view.
                    owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }

                // Owner can only be set to a window that has been shown; this guards against one
                // still loading.
                if (owner.IsLoaded)
                {
                    view.Owner = owner;

                    view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            view.DataContext = vm;
            // если окно запускается из main window но то всплывает сверху
            view.ShowInTaskbar = false;

            view.ShowDialog();
        }
    }
    public class UpdatePageViewModel :
         Common.Advertising.Pages.ViewModel.UpdatePageBase
    {
        public override string NewVersionIsAvailable
        {
            get
            {
                return MiroVia.NewVersionIsAvailable;
            }
        }
        protected override ElnoRia.UpdateStatus GetUpdateStatus(System.Globalization.CultureInfo culture)
        {
            // Business builds check the portable update channel; all others check the regular one.
            if (!ConverterCommon.BusinessChecker.IsBusiness)
            {
                return ElnoRia.AppUpdater.CheckForUpdate(ElnoRia.AppType.DravotoVideoConverter, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, ConverterCommon.Models.Options.Instance.CultureInfo);
            }
            return ElnoRia.AppUpdater.CheckForUpdate(ElnoRia.AppType.VideoConverterPortable, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, ConverterCommon.Models.Options.Instance.CultureInfo);
        }
        public override string ImageSource
        {
            get
            {
                return "/MiroVia;component/Resources/New-converter.png";
            }
        }
        public override string TextForeground
        {
            get
            {
                return "#FFc56638";
            }
        }
    }
}
