/*
 * A user control that also defines four attached properties: PriceTitle, StrikeoutPrice,
 * PriceVisibility and PriceImage. These let other elements carry price display values that are set
 * by styles or bindings. Each property is a RegisterAttached field with a static Get/Set accessor
 * pair and has OfferStateControl as its owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace Monetization.Views.States
{
    public partial class OfferStateControl : UserControl
    {
        /// <summary>
        /// PriceTitle's accessors accept any DependencyObject, while the other three properties
        /// accept only UIElement.
        /// </summary>
        public static string GetPriceTitle(DependencyObject obj)
        {
            return (string)obj.GetValue(PriceTitleProperty);
        }
        public static void SetPriceTitle(DependencyObject obj, string value)
        {
            obj.SetValue(PriceTitleProperty, value);
        }
        /// <summary>
        /// Defaults to an empty string, unlike StrikeoutPrice and PriceImage, which default to
        /// null.
        /// </summary>
        public static readonly DependencyProperty PriceTitleProperty =
            DependencyProperty.RegisterAttached("PriceTitle", typeof(string), typeof(OfferStateControl), new PropertyMetadata(string.Empty));

        public static string GetStrikeoutPrice(UIElement element)
        {
            return (string)element.GetValue(StrikeoutPriceProperty);
        }
        public static void SetStrikeoutPrice(UIElement element, string value)
        {
            element.SetValue(StrikeoutPriceProperty, value);
        }
        public static readonly DependencyProperty StrikeoutPriceProperty =
            DependencyProperty.RegisterAttached("StrikeoutPrice", typeof(string), typeof(OfferStateControl), new PropertyMetadata(null));

        public static bool GetPriceVisibility(UIElement element)
        {
            return (bool)element.GetValue(PriceVisibilityProperty);
        }
        public static void SetPriceVisibility(UIElement element, bool value)
        {
            element.SetValue(PriceVisibilityProperty, value);
        }
        /// <summary>
        /// A bool rather than a Visibility value, defaulting to false, so binding it to Visibility
        /// takes a converter or trigger.
        /// </summary>
        public static readonly DependencyProperty PriceVisibilityProperty =
            DependencyProperty.RegisterAttached("PriceVisibility", typeof(bool), typeof(OfferStateControl), new PropertyMetadata(false));

        public static string GetPriceImage(UIElement element)
        {
            return (string)element.GetValue(PriceImageProperty);
        }
        public static void SetPriceImage(UIElement element, string value)
        {
            element.SetValue(PriceImageProperty, value);
        }
        /// <summary>
        /// Held as a string, not an image object, and defaults to null.
        /// </summary>
        public static readonly DependencyProperty PriceImageProperty =
            DependencyProperty.RegisterAttached("PriceImage", typeof(string), typeof(OfferStateControl), new PropertyMetadata(null));

        public OfferStateControl()
        {
            this.InitializeComponent();
        }
    }
}
