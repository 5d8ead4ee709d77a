/*
 * Fixed pack prices, each held as a static expression-bodied property. Every read returns the same
 * literal, so a price changes only by editing it here. The values are plain doubles with no
 * currency attached.
 */
namespace VideoConverter.Tools
{
    public class DefaultPackPrices
    {
        public static double GoldPackForNewUser => 19.99;

        public static double GoldPackForOldUser => 9.99;

        public static double GoldPackOnExitPrice => 19;

        public static double GoldPackOnExitPriceForBusinessUsers => 59.95;

        public static double RemoveBrandingPack => 19.99;

        public static double SubtitlesPack => 19.99;

        public static double UnblockMp3Pack => 9.99;

        public static double SuperSale => 19;

        public static double SuperSpeedPack => 9;

        public static double WebPack => 9;		
    }
}
