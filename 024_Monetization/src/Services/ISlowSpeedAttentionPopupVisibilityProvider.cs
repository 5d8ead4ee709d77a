namespace Monetization.Services
{
    /// <summary>
    /// Whether the slow-speed attention popup may show on the conversion window.
    /// </summary>
    public interface ISlowSpeedAttentionPopupVisibilityProvider
    {
    }
}
