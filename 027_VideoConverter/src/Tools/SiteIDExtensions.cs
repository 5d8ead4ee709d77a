using System.Drawing;
using VideoConverter.ViewModels;

namespace VideoConverter.Tools
{
    public static class SiteIDExtensions
    {
        /// <summary>
        /// The site's icon on a download line; the tree holds no site icons, so every site gets a blank placeholder.
        /// </summary>
        public static Image GetSiteThumbnail(this SiteID siteId)
        {
            return new Bitmap(16, 16);
        }
    }
}
