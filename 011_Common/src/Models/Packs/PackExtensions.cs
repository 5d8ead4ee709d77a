using Common.Tools.Web;

namespace Common.Models.Packs
{
    public static class PackExtensions
    {
        /// <summary>
        /// When the pack's installation fails, its site is opened instead.
        /// </summary>
        public static IPack WithInstallFailedUrlOpenerHandler(this IPack pack, IUrlOpener urlOpener)
        {
            pack.InstallFailed += () => urlOpener.OpenUrl(pack.PackSiteUri);
            return pack;
        }
    }
}
