namespace Monetization.Services.TextProviders.Checkout
{
    /// <summary>
    /// Texts of the checkout form and its status popups.
    /// </summary>
    public interface ICheckoutTextProvider
    {
        /// <summary>
        /// The header on the checkout form.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Product description near the sum of money.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Text under the checkout form.
        /// </summary>
        string CheckoutFooter { get; }

        /// <summary>
        /// Shown in a popup when checkout fails.
        /// </summary>
        string ErrorPopupText { get; }

        string SuccessPopupText { get; }

        string LoadingPopupText { get; }
    }
}
