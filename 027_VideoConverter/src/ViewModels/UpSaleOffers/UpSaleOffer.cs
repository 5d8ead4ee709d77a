/*
 * Pairs a display title with the action to run when the user accepts that offer.
 */
using System;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    public class UpSaleOffer
    {
        public UpSaleOffer(string title, Action accepted)
        {
            Title = title;
            Accepted = accepted;
        }

        public string Title { get; }
        public Action Accepted { get; }
    }
}
