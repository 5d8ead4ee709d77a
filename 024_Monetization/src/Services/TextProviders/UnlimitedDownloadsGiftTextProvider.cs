/*
 * Supplies the header, body and button texts of the unlimited downloads gift, reread from
 * resources on each access.
 */
namespace Monetization.Services.TextProviders
{
	public class UnlimitedDownloadsGiftTextProvider : IGiftTextProvider
	{
		public string GiftHeaderText => Resources.Monetization.FVDUnlimitedDownloadsGiftHeaderText;

		public string GiftBodyText => Resources.Monetization.FVDUnlimitedDownloadsGiftBodyText;

		public string GiftButtonText => Resources.Monetization.FVDUnlimitedDownloadsGiftButtonText;
	}
}
