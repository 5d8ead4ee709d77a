namespace VideoConverter.Models
{
    /// <summary>
    /// The title box of a menu template, in the template's 720x576 coordinates; a zero width sets no limit.
    /// </summary>
    public class DVDMenuTitle
    {
        public DVDMenuTextRect TextRect { get; set; } = new DVDMenuTextRect();
        public double MaxTextWidth { get; set; }
    }
}
