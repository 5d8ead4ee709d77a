namespace Analytics.Events.FVC.MainWindowEvents
{
    public enum PromotionType
    {
        MegaPack,
        GoldPack,
        SubtitlesPack,
        SuperSale,
        SuperSalePack = SuperSale,
        VideoDownloader,
        AudioConverter,
        YouTubeToMp3Boom,
        MusicBox,
        SocialFacebook,
        SocialYoutube
    }
}
