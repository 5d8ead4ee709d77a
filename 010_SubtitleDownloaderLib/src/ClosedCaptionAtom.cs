/*
 * Adds nothing to the base atom; it marks atoms produced by ClosedCaption.parseSubtitles.
 */
namespace SubtitleDownloaderLib
{
    class ClosedCaptionAtom : InputFormatAtomBase
    {
    }
}
