using System;

namespace Toggling.Experiments
{
    /// <summary>
    /// Stores a variant by its enum name; a name that is no value of T does not convert back.
    /// </summary>
    public class VariantConverter<T> where T : struct
    {
        public string ToValue(T variant)
        {
            return variant.ToString();
        }

        public bool TryParse(string value, out T variant)
        {
            return Enum.TryParse(value, out variant) && Enum.IsDefined(typeof(T), variant);
        }
    }
}
