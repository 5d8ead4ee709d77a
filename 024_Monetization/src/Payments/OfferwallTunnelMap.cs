namespace Monetization.Payments
{
    public class OfferwallTunnelMap : IOfferwallTunnelMap
    {
        public OfferwallTunnel Tunnel { get; private set; } = OfferwallTunnel.Control;

        public void SetSource(MegaPackPurchaseFormSource source)
        {
            switch (source)
            {
                case MegaPackPurchaseFormSource.DVDMenuButton:
                case MegaPackPurchaseFormSource.DvdConverterButton:
                    Tunnel = OfferwallTunnel.Dvd;
                    break;
                case MegaPackPurchaseFormSource.ChooseFormatStartConvertWithAudioFeature:
                    Tunnel = OfferwallTunnel.Mp3;
                    break;
                default:
                    Tunnel = OfferwallTunnel.Control;
                    break;
            }
        }
    }
}
