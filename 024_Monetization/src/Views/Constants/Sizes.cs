namespace Monetization.Views.Constants
{
    /// <summary>
    /// Sizes the offer views share.
    /// </summary>
    public static class Sizes
    {
        public const double DefaultFontSize = 12;
        public const double SelectButtonHeight = 60;
    }
}
