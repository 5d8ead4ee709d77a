using System.Windows.Media;

namespace VideoConverter.Models
{
    public class DVDMenuFont
    {
        public FontFamily FontFamily => new FontFamily("Arial");
        public bool Italic { get; set; }
        public bool Bold { get; set; }
        public double FontSize { get; set; } = 32;
    }
}
