/*
 * Supplies the header, subheader and two button labels of the no-audio attention popup; it is tied
 * by attribute to GtrNoAudioSplitTest.
 */
using SplitTesting;
using SplitTesting.Tests;

namespace Monetization.Services
{
    [ShouldBeRemovedWithExperiment(typeof(GtrNoAudioSplitTest))]
    public interface INoAudioAttentionPopupTextProvider
    {
        string Header { get; }
        string Subheader { get; }
        string ActionWithAudioButtonText { get; }
        string ActionWithoutAudioButtonText { get; }
    }
}
