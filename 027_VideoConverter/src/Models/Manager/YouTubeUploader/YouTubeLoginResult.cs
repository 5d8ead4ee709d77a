namespace VideoConverter.Models.Manager.YouTubeUploader
{
    public enum YouTubeLoginResult
    {
        OK,
        Failed,
        DVDFailed
    }
}
