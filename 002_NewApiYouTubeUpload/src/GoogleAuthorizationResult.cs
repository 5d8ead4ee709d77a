/*
 * Result codes that Authorize returns; Success is 0 and each error has its own code.
 */
namespace NewApiYouTubeUpload
{
    public enum GoogleAuthorizationResult
    {
        Success = 0,
        UnknownError = 101,
        ConnectionError = 105,
        UploadingError = 106,
        DeclinedByUser = 107
    }
}
