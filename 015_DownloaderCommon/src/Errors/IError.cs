/*
 * An error pairs a settable numeric code with the message category it maps to.
 */
namespace DownloaderCommon.Errors
{
    public interface IError
    {
        uint Error { get; set; }

        ErrorMessageCategory GetMessageCategory();
    }
}
