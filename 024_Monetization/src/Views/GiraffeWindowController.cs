/*
 * Supplies the companion image and its placement to the base controller. One of two fixed
 * parameter sets is chosen once, in the constructor. When the ImprovedOffers test is enabled, the
 * image is a localized low-price picture with its own offsets and size; otherwise a fixed giraffe
 * image is used. The overrides only read back the stored set, so the values do not change after
 * construction.
 */
using System.Globalization;
using System.Linq;
using Common.Services;
using SplitTesting.Tests;

namespace Monetization.Views
{
    public class GiraffeWindowController : AnimalWindowBaseController
    {
        private readonly ImageParameters _imageParameters;

        public GiraffeWindowController(
                        AnimalWrappedWindow installPackMainView,
                        AnimalComponentWindow animalComponentWindow) :
                            base(installPackMainView, animalComponentWindow)
        {
            // The base constructor runs before this point but does not read the overridden
            // properties; they are first read when the main window has rendered.
            _imageParameters = new ImageParameters();

            // The test flag is read only here, so this controller keeps the set it chose at
            // construction.
            if (ImprovedOffers.IsEnabled)
            {
                _imageParameters.PathToImage = GetLowPriceImagePath();
                // With these values the companion's left edge sits 610 pixels left of the main
                // window's right edge, and its top sits 55 pixels above the main window's top.
                _imageParameters.WidthPositionOffsetAnimalWindow = 610;
                _imageParameters.HeightPositionOffsetAnimalWindow = 55;
                _imageParameters.WidthAnimalImage = 112;
                _imageParameters.HeightAnimalImage = 133;
            }
            else
            {
                _imageParameters.PathToImage = "/Images/giraffe.png";
                _imageParameters.WidthPositionOffsetAnimalWindow = 200;
                _imageParameters.HeightPositionOffsetAnimalWindow = 108;
                _imageParameters.WidthAnimalImage = 150;
                _imageParameters.HeightAnimalImage = 156;
            }
        }

        public override string PathToImage                 { get { return _imageParameters.PathToImage; } }
        public override int WidthPositionOffsetAnimalWindow{ get { return _imageParameters.WidthPositionOffsetAnimalWindow; } }
        public override int HeightPositionOffsetAnimalWindow  { get { return _imageParameters.HeightPositionOffsetAnimalWindow; } }
        public override int WidthAnimalImage               { get { return _imageParameters.WidthAnimalImage; } }
        public override int HeightAnimalImage              { get { return _imageParameters.HeightAnimalImage; } }

        /// <summary>
        /// Maps the current UI culture to a language code and builds that language's image path,
        /// falling back to English for any code not in the list; for example, "de" gives
        /// /Images/ic_de_low_price.png.
        /// </summary>
        private static string GetLowPriceImagePath()
        {
            string[] availableLanguages = { "en", "de", "es", "fr", "it", "ja", "br" };
            var current = LanguageMapper.ResolveLanguage(CultureInfo.CurrentUICulture);
            return availableLanguages.Contains(current)
                    ? $"/Images/ic_{current}_low_price.png"
                    : "/Images/ic_en_low_price.png";
        }

        /// <summary>
        /// Holds whichever set of values the constructor chose, so the overrides read one place in
        /// either branch.
        /// </summary>
        private class ImageParameters
        {
            public string PathToImage { get; set; }
            public int WidthPositionOffsetAnimalWindow { get; set; }
            public int HeightPositionOffsetAnimalWindow { get; set; }
            public int WidthAnimalImage { get; set; }
            public int HeightAnimalImage { get; set; }
        }
    }
}
