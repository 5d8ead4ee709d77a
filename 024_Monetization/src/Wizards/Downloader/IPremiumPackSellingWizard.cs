/*
 * Premium pack selling wizard for the downloader. It handles offer, close, enter-key, barrier and
 * gift results, exposes its current state, and signals Completed.
 */
using System;
using Monetization.Packs.Downloader;
using Monetization.ResultHandlers;

namespace Monetization.Wizards.Downloader
{
    public interface IPremiumPackSellingWizard : IOfferResultHandler, ICloseHandler, IEnterKeyResultHandler, IBarrierHandler, IGiftHandler
    {
        event Action Completed;

        void Start();
        void StartWithBarrier();
        PremiumPackSellingState State {get;}
    }
}
