/*
 * Thrown when the browser used for sign-in is closed.
 */
using System;

namespace NewApiYouTubeUpload.Exceptions
{
    public class BrowserClosedException : System.Exception
    {
        public BrowserClosedException() : base()
        {
        }
    }
}
