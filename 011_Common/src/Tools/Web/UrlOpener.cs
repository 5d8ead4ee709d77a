using System;
using System.Diagnostics;

namespace Common.Tools.Web
{
    /// <summary>
    /// Opens the address in the default browser.
    /// </summary>
    public class UrlOpener : IUrlOpener
    {
        public void OpenUrl(Uri uri)
        {
            Process.Start(uri.AbsoluteUri);
        }
    }
}
