using System.Collections.Generic;
using System.Drawing;
using System.Resources;

namespace VideoConverter.Properties
{
    /// <summary>
    /// Images of the program (track placeholders, destination and list icons), and the language flags looked up by name through ResourceManager.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;
        private static readonly Dictionary<string, Bitmap> Images = new Dictionary<string, Bitmap>();

        internal static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("VideoConverter.Properties.Resources", typeof(Resources).Assembly));

        internal static Bitmap noImg => Load(nameof(noImg));
        internal static Bitmap preview_blue => Load(nameof(preview_blue));
        internal static Bitmap addPreset => Load(nameof(addPreset));
        internal static Bitmap cddvdbd => Load(nameof(cddvdbd));
        internal static Bitmap collapse => Load(nameof(collapse));
        internal static Bitmap expand => Load(nameof(expand));
        internal static Bitmap hdd => Load(nameof(hdd));
        internal static Bitmap hdd_ => Load(nameof(hdd_));
        internal static Bitmap iso => Load(nameof(iso));
        internal static Bitmap iso_ => Load(nameof(iso_));

        private static Bitmap Load(string name)
        {
            if (!Images.TryGetValue(name, out var image))
            {
                image = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("VideoConverter.Properties." + name + ".png"));
                Images[name] = image;
            }
            return image;
        }
    }
}
