/*
 * Settable texts for the audio duration limit dialog: a header, three body parts of which the
 * second is bold, and a button label.
 */
namespace Monetization.Services.TextProviders
{
    public interface IAudioDurationConstraintTextProvider
    {
        string AudioDurationConstraintHeader { get; set; }

        string AudioDurationConstraintBodyText_1 { get; set; }

        string AudioDurationConstraintBodyText_2_bold { get; set; }

        string AudioDurationConstraintBodyText_3 { get; set; }

        string AudioDurationConstraintBodyButton { get; set; }
    }
}
