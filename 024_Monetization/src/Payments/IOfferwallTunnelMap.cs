namespace Monetization.Payments
{
    /// <summary>
    /// The offer wall tunnel of the place the offer was opened from.
    /// </summary>
    public interface IOfferwallTunnelMap
    {
        OfferwallTunnel Tunnel { get; }

        void SetSource(MegaPackPurchaseFormSource source);
    }
}
