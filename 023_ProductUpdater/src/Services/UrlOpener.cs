/*
 * Opens a URI fixed at construction by passing its absolute form to Process.Start.
 */
using System;
using System.Diagnostics;

namespace ProductUpdater.Services
{
    public class UrlOpener : IUrlOpener
    {
        readonly Uri _url;

        public UrlOpener(Uri url)
        {
            _url = url;
        }

        public void OpenUri()
        {
            Process.Start(_url.AbsoluteUri);
        }
    }
}
