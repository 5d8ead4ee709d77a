/*
 * Drops a stored authorization so that the next use signs in again.
 */
namespace NewApiYouTubeUpload
{
    public interface IGoogleAuthorizationResetter
    {
        void ResetAuthorization();
    }
}
