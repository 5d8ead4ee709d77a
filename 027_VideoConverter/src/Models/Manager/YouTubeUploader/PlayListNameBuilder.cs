namespace VideoConverter.Models.Manager.YouTubeUploader
{
    /// <summary>
    /// The playlist name the parts of one long video share: its title without the angle brackets
    /// the service refuses, cut to the service's 150 characters.
    /// </summary>
    public static class PlayListNameBuilder
    {
        private const int MaxLength = 150;

        public static string Build(string title)
        {
            string name = (title ?? string.Empty).Replace("<", string.Empty).Replace(">", string.Empty).Trim();
            return name.Length > MaxLength ? name.Substring(0, MaxLength) : name;
        }
    }
}
