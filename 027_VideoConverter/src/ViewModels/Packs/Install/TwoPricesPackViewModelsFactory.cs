/*
 * Declares an internal class whose only member is an empty constructor, so it holds no state and
 * builds no screens.
 */
using System.Windows.Controls;
using Common.ViewModels;
using VideoConverter.ViewModels.GoldPackActivationViewModels;
using GAnalytics;
using GAnalytics.Common;
using Monetization.Services.ReactivateKey;

namespace VideoConverter.ViewModels.Packs.Install
{
    class TwoPricesPackViewModelsFactory 
    {
        public TwoPricesPackViewModelsFactory()
        {
        }
    }
}
