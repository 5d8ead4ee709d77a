/*
 * Keeps a companion window placed beside a main window and moving with it. The constructor
 * subscribes to the main window's events and makes itself the companion's DataContext, so
 * subclasses supply the offsets, image size and image path through the abstract properties. Once
 * the main window has rendered, the companion is owned by it, placed at its top-right and hooked
 * for its own moves. The _dragSwitch flag decides which window leads: entering the main window
 * with the mouse makes its moves carry the companion, and entering the companion makes the
 * companion's moves carry the main window.
 */
using System.Windows;
using System.Windows.Input;

namespace Monetization.Views
{
    public abstract class AnimalWindowBaseController
    {
        private readonly AnimalWrappedWindow _installPackMainView;
        private readonly AnimalComponentWindow _animalComponentWindow;
        private bool _isAnimalVisible;
        /// <summary>
        /// True while the main window leads moves and false while the companion leads. Each
        /// window's LocationChanged handler moves the other, so only the leading window's moves are
        /// applied and the follower's resulting move does not echo back.
        /// </summary>
        private bool _dragSwitch;

        public abstract int WidthPositionOffsetAnimalWindow { get; }
        public abstract int HeightPositionOffsetAnimalWindow { get; }
        public abstract int WidthAnimalImage { get; }
        public abstract int HeightAnimalImage { get; }
        public abstract string PathToImage { get; }

        protected AnimalWindowBaseController(
                        AnimalWrappedWindow  installPackMainView,
                        AnimalComponentWindow animalComponentWindow)
        {
            _dragSwitch = true;

            _installPackMainView = installPackMainView;
            _installPackMainView.ContentRendered += HandleInstallPackMainViewContentRendered;
            _installPackMainView.DataContextChanged += HandleInstallPackMainViewDataContextChanged;
            _installPackMainView.MouseEnter += HandleInstallPackMainViewMouseEnter;
            _installPackMainView.LocationChanged += HandleInstallPackMainViewLocationChanged;
            _installPackMainView.Closed += HandleInstallPackMainViewClosed;

            _animalComponentWindow = animalComponentWindow;
            // Makes this controller, with its offset, size and path properties, the companion's
            // binding source.
            _animalComponentWindow.DataContext = this;
        }

        public bool IsClosed { get; private set; }

        public bool IsAnimalVisible
        {
            get { return _isAnimalVisible; }
            set
            {
                _isAnimalVisible = value;
                AnimalComponentWindowVisibilityChanged();
            }
        }

        private void HandleInstallPackMainViewContentRendered(object sender, System.EventArgs args)
        {
            // Once the main window has closed, no owner or placement is set.
            if (IsClosed) return;

            // An owned window stays above its owner and is minimized and closed along with it.
            _animalComponentWindow.Owner = _installPackMainView;
            // Top sits HeightPositionOffsetAnimalWindow above the main window, and Left is
            // measured back from the main window's right edge; for example, main Left 100, Width
            // 800 and offset 200 give a companion Left of 700.
            _animalComponentWindow.Top = _installPackMainView.Top - HeightPositionOffsetAnimalWindow;
            _animalComponentWindow.Left = _installPackMainView.Left + _installPackMainView.Width - WidthPositionOffsetAnimalWindow;
            _animalComponentWindow.MouseEnter += HandleAnimalComponentWindowMouseEnter;
            _animalComponentWindow.LocationChanged += HandleAnimalComponentWindowLocationChanged;

            AnimalComponentWindowVisibilityChanged();
        }

        private void HandleInstallPackMainViewDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs args)
        {
            AnimalComponentWindowVisibilityChanged();
        }

        private void HandleInstallPackMainViewMouseEnter(object sender, MouseEventArgs e)
        {
            _dragSwitch = true;
        }

        private void HandleInstallPackMainViewLocationChanged(object sender, System.EventArgs e)
        {
            if (_dragSwitch)
            {
                _animalComponentWindow.Top = _installPackMainView.Top - HeightPositionOffsetAnimalWindow;
                _animalComponentWindow.Left = _installPackMainView.Left + _installPackMainView.Width - WidthPositionOffsetAnimalWindow;
            }
        }

        private void HandleInstallPackMainViewClosed(object sender, System.EventArgs args)
        {
            IsClosed = true;

            // WPF closes an owned companion together with its owner. Only a companion that was
            // never owned, because ContentRendered did not run, has to be closed here.
            if (_animalComponentWindow.Owner == null)
                _animalComponentWindow.Close();
        }

        protected void AnimalComponentWindowVisibilityChanged()
        {
            // A closed window cannot be shown again, so nothing is done once the companion has
            // closed.
            if (_animalComponentWindow.IsClosed) return;

            // Hides the companion first and then shows it only when wanted, so it ends Hidden when
            // _isAnimalVisible is false.
            if (_animalComponentWindow.IsVisible) _animalComponentWindow.Visibility = Visibility.Hidden;
            if (_isAnimalVisible) _animalComponentWindow.Visibility = Visibility.Visible;
        }

        private void HandleAnimalComponentWindowMouseEnter(object sender, MouseEventArgs e)
        {
            _dragSwitch = false;
        }

        private void HandleAnimalComponentWindowLocationChanged(object sender, System.EventArgs e)
        {
            if (!_dragSwitch)
            {
                // Reverses the placement formula so that the relative offset is kept: companion
                // Left 700, main Width 800 and offset 200 put the main window at Left 100.
                _installPackMainView.Top  = _animalComponentWindow.Top  + HeightPositionOffsetAnimalWindow;
                _installPackMainView.Left = _animalComponentWindow.Left - _installPackMainView.Width + WidthPositionOffsetAnimalWindow;
            }
        }
    }
}
