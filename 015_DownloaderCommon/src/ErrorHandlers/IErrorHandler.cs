/*
 * Turns a raw unsigned error code into an IError object.
 */
using DownloaderCommon.Errors;
using MyDownloader.Core;

namespace DownloaderCommon.ErrorHandlers
{
    public interface IErrorHandler
    {
        IError ParseError(uint error);
    }
}
