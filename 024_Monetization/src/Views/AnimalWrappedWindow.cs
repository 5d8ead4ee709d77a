/*
 * A NonRectWindow that creates its own companion window and a GiraffeWindowController to link the
 * two. It exposes an IsAnimalVisible dependency property that can be bound. A static callback
 * forwards each change of that property to the controller, which shows or hides the companion.
 */
using System.Windows;
using Dravoto.CustomControls;

namespace Monetization.Views
{
    public class AnimalWrappedWindow : NonRectWindow
    {
        private readonly GiraffeWindowController _animalWindowController;

        public AnimalWrappedWindow()
        {
            // The companion is created first because the controller needs the concrete window; the
            // public property exposes only its drag events.
            AnimalComponentWindow = new AnimalComponentWindow();
            _animalWindowController = new GiraffeWindowController(this, (AnimalComponentWindow)AnimalComponentWindow);
        }

        public IDragStartStopHandler AnimalComponentWindow { get; private set; }

        public bool IsAnimalVisible
        {
            get { return (bool)GetValue(IsAnimalVisibleProperty); }
            set { SetValue(IsAnimalVisibleProperty, value); }
        }

        /// <summary>
        /// The default is false, so the companion stays hidden until the property is set to true.
        /// </summary>
        public static readonly DependencyProperty IsAnimalVisibleProperty =
            DependencyProperty.Register(
                "IsAnimalVisible",
                typeof(bool),
                typeof(AnimalWrappedWindow),
                new PropertyMetadata(false, PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            AnimalWrappedWindow wrappedWindow;
            if ((wrappedWindow = dependencyObject as AnimalWrappedWindow) != null)
            {
                wrappedWindow._animalWindowController.IsAnimalVisible = (bool)args.NewValue;
            }
        }
    }
}
