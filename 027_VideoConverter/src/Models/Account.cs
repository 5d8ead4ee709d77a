namespace VideoConverter.Models
{
    /// <summary>
    /// A publishing account kept in ConverterOptions for a site.
    /// </summary>
    public class Account
    {
    }
}
