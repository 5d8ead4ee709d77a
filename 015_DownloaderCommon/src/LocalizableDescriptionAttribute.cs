/*
 * Supplies DescriptionAttribute text looked up by resource key in the static ResourceManager,
 * which must be assigned before any instance is constructed.
 */
using System.ComponentModel;
using System.Resources;

namespace DownloaderCommon
{
    [System.Serializable]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string resourceKey)
            : base(ResourceManager.GetString(resourceKey))
        {
        }

        public static ResourceManager ResourceManager { get; set; }
    }
}
