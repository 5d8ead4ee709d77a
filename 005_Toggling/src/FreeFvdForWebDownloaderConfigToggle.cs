namespace Toggling
{
    public class FreeFvdForWebDownloaderConfigToggle : IConfigToggle
    {
#if FreeFvdForWebDownloader
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}
