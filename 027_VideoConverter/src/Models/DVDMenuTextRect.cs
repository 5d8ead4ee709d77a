namespace VideoConverter.Models
{
    public class DVDMenuTextRect
    {
        public DVDMenuFont Font { get; set; } = new DVDMenuFont();
    }
}
