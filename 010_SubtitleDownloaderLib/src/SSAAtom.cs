/*
 * An output entry type with no members beyond the base time strings and text.
 */
namespace SubtitleDownloaderLib
{
    class SSAAtom : OutputFormatAtomBase
    {
    }
}
