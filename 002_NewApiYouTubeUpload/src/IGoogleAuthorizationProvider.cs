/*
 * Starts authorization and reports the outcome as a GoogleAuthorizationResult.
 */
namespace NewApiYouTubeUpload
{
    public interface IGoogleAuthorizationProvider
    {
        GoogleAuthorizationResult Authorize();
    }
}
