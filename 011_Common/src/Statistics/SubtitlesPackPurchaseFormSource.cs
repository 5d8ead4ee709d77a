namespace Common.Statistics
{
    /// <summary>
    /// Where the subtitles pack's purchase form was opened from.
    /// </summary>
    public enum SubtitlesPackPurchaseFormSource
    {
        Ads,
        Banner,
        WithPromo
    }
}
