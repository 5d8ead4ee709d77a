using System;

namespace VideoConverter.ViewModels.UpSaleOffers
{
    /// <summary>
    /// The name an enum value is shown by: its own name.
    /// </summary>
    public static class EnumHelper
    {
        public static string GetDisplayName(Enum value)
        {
            return value.ToString();
        }
    }
}
