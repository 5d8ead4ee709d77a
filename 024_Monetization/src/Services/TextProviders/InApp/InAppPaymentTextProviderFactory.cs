/*
 * Chooses the in-app payment title provider for a pack. Two overloads apply the same
 * pack-to-provider mapping: one takes a bare PackType, the other takes the whole offer. Packs
 * outside the five listed cases throw NotSupportedException.
 */
using System;
using Common.Annotations;
using Monetization.Payments;

namespace Monetization.Services.TextProviders.InApp
{
    public class InAppPaymentTextProviderFactory : IInAppPaymentTextProviderFactory
    {
        /// <summary>
        /// A new provider instance is created on every call. For example, PackType.Gold is not
        /// listed, so it reaches the default branch and throws.
        /// </summary>
        public IInAppPaymentTextProvider GetTextProvider(PackType packType)
        {
            switch (packType)
            {
                case PackType.KingLevel:
                    return new KingLevelInAppPaymentTextProvider();
                case PackType.SuperSale:
                    return new SuperSalePackInAppPaymentTextProvider();
                case PackType.Branding:
                    return new RemoveBrandingInAppPaymentTextProvider();
                case PackType.Web:
                    return new WebPackInAppPaymentTextProvider();
                case PackType.MegaPack:
                    return new MegaPackInAppPaymentTextProvider();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The only difference from the PackType overload is that a MegaPack provider receives the
        /// offer itself.
        /// </summary>
        [CanBeNull]
        public IInAppPaymentTextProvider GetTextProvider(IOffer offer)
        {
            switch (offer.Pack)
            {
                case PackType.KingLevel:
                    return new KingLevelInAppPaymentTextProvider();
                case PackType.SuperSale:
                    return new SuperSalePackInAppPaymentTextProvider();
                case PackType.Branding:
                    return new RemoveBrandingInAppPaymentTextProvider();
                case PackType.Web:
                    return new WebPackInAppPaymentTextProvider();
                case PackType.MegaPack:
                    return new MegaPackInAppPaymentTextProvider(offer);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
