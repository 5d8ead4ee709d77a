namespace Analytics.Common
{
    public enum AddedItemType
    {
        Video,
        Audio,
        Photo,
        Dvd,
        Url
    }
}
