/*
 * Button with a star image part that toggles IsFavourite when the star is clicked. Each toggle
 * swaps the star's tooltip between the add and remove texts and raises the bubbling
 * IsFavouriteChanged event. OnApplyTemplate picks the starting tooltip from the current
 * IsFavourite. Changing IsFavourite from code goes through an empty callback, so the tooltip and
 * the event follow only clicks on the star.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
    public class FavouritesButton : Button
    {
        #region Fields
        public static readonly DependencyProperty IsFavouriteProperty =
            DependencyProperty.Register("IsFavourite", typeof(bool), typeof(FavouritesButton), new PropertyMetadata(false, OnIsFavouritePropertyChanged));

        /// <summary>
        /// Registered as IsFavouriteChanged and raised by IsFavouriteEvent after each toggle. It
        /// carries no old or new value, so handlers read IsFavourite.
        /// </summary>
        public static readonly RoutedEvent IsFavouritePropertyEvent =
            EventManager.RegisterRoutedEvent("IsFavouriteChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FavouritesButton));

        /// <summary>
        /// StarToFavToolTip is shown while the button is not a favourite and StarFromFavToolTip
        /// while it is. A null text leaves whatever tooltip the star already has.
        /// </summary>
        public static readonly DependencyProperty StarToFavToolTipProperty =
            DependencyProperty.Register("StarToFavToolTip", typeof(string), typeof(FavouritesButton), new PropertyMetadata(null));

        public static readonly DependencyProperty StarFromFavToolTipProperty =
                    DependencyProperty.Register("StarFromFavToolTip", typeof(string), typeof(FavouritesButton), new PropertyMetadata(null));
  
        private const string PartImageStar = "imageStar";
        #endregion

        #region Dependency Properties
        public bool IsFavourite
        {
            get { return (bool)GetValue(IsFavouriteProperty); }
            set { SetValue(IsFavouriteProperty, value); }
        }

        private static void OnIsFavouritePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public event RoutedEventHandler IsFavouriteChanged
        {
            add { AddHandler(IsFavouritePropertyEvent, value); }
            remove { RemoveHandler(IsFavouritePropertyEvent, value); }
        }

        /// <summary>
        /// Public, so callers can raise IsFavouriteChanged without a toggle. The event's source is
        /// this button.
        /// </summary>
        public void IsFavouriteEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(FavouritesButton.IsFavouritePropertyEvent);
            this.RaiseEvent(newEventArgs);
        }
        #endregion

        #region Protected properties
        internal Image ImageStar { get; set; }

        public string StarToFavToolTip
        {
            get { return (string)GetValue(StarToFavToolTipProperty); }
            set { SetValue(StarToFavToolTipProperty, value); }
        }

        public string StarFromFavToolTip
        {
            get { return (string)GetValue(StarFromFavToolTipProperty); }
            set { SetValue(StarFromFavToolTipProperty, value); }
        }
        #endregion

        #region Events
        public override void OnApplyTemplate()
        {
            // Attaches the toggle to the star part found in the template and sets the star's first
            // tooltip from the current state.
            ImageStar = GetTemplateChild(PartImageStar) as Image;
            ImageStar.MouseDown += ImageStar_MouseDown;
            if (!IsFavourite)
            {
                if (StarToFavToolTip != null)
                    ImageStar.ToolTip = StarToFavToolTip;
            }
            else
            {
                if (StarFromFavToolTip != null)
                    ImageStar.ToolTip = StarFromFavToolTip;
            }
        }

        /// <summary>
        /// IsFavourite is set before the event is raised, so handlers see the new value. Marking
        /// the mouse-down handled stops ordinary handlers on the button and further ancestors from
        /// receiving it.
        /// </summary>
        private void ImageStar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsFavourite)
            {
                IsFavourite = false;
                if (StarToFavToolTip != null)
                 ImageStar.ToolTip = StarToFavToolTip;
            }
            else
            {
                IsFavourite = true;
                if (StarFromFavToolTip != null)
                    ImageStar.ToolTip = StarFromFavToolTip;
            }
            IsFavouriteEvent();
            e.Handled = true;
        }
        #endregion
   }
}
