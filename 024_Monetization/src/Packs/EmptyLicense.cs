/*
 * Implements ILicense for having no key: every check answers false, so the license is never valid,
 * expired, blacklisted or usable on this PC.
 */
namespace Monetization.Packs
{
    internal class EmptyLicense: ILicense
    {
        public bool IsKeyValid()
        {
            return false;
        }

        public bool IsKeyExpired()
        {
            return false;
        }

        public bool IsKeyBlacklisted()
        {
            return false;
        }

        public bool IsKeyActivatedOnAnotherPC()
        {
            return false;
        }

        /// <summary>
        /// Never assigned, so it stays null.
        /// </summary>
        public string Key { get; }

        public bool CanBeUsedOnThisPc => false;
    }
}
