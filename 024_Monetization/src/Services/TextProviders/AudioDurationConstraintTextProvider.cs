/*
 * Holds the texts of the audio duration limit notice: a header, three body pieces (the second
 * meant for bold display) and a button caption.
 */
namespace Monetization.Services.TextProviders
{
    using Monetization.Resources;

    public class AudioDurationConstraintTextProvider : IAudioDurationConstraintTextProvider
    {
        public string AudioDurationConstraintHeader { get; set; }
        public string AudioDurationConstraintBodyText_1 { get; set; }
        public string AudioDurationConstraintBodyText_2_bold { get; set; }
        public string AudioDurationConstraintBodyText_3 { get; set; }
        public string AudioDurationConstraintBodyButton { get; set; }

        /// <summary>
        /// Each string is copied from the resources once, under the UI culture current at
        /// construction. The public setters let callers replace any of them afterwards.
        /// </summary>
        public AudioDurationConstraintTextProvider()
        {
            AudioDurationConstraintHeader = Monetization.FACInfinitePackAudioDurationConstraintHeader;
            AudioDurationConstraintBodyText_1 = Monetization.FACInfinitePackAudioDurationConstraintBodyText_1;
            AudioDurationConstraintBodyText_2_bold = Monetization.FACInfinitePackAudioDurationConstraintBodyText_2_bold;
            AudioDurationConstraintBodyText_3 = Monetization.FACInfinitePackAudioDurationConstraintBodyText_3;
            AudioDurationConstraintBodyButton = Monetization.FACInfinitePackAudioDurationConstraintBodyButton;
        }
    }
}
