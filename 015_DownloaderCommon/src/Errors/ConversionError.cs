/*
 * Holds a conversion error code from 0x8 to 0xd and maps it to a message category for the user.
 * Codes compare by value through ==, != and Equals. A bare uint converts implicitly into a new
 * instance, so a constant such as ConversionFailed can be used wherever a ConversionError is
 * expected.
 */
namespace DownloaderCommon.Errors
{
    public class ConversionError : IError
    {
        /// <summary>
        /// None shares this namespace value, 0x8.
        /// </summary>
        private const uint Namespace = 0x8;

        public const uint None = Namespace;
        public const uint CannotSave = 0x9;
        public const uint InitializationFailed = 0xa;
        public const uint ConversionFailed = 0xb;
        public uint Error { get; set; }

        public const uint Unknown = 0xc;
        public const uint ExternalConvertingError = 0xd;

        /// <summary>
        /// InitializationFailed, ConversionFailed and ExternalConvertingError share one category;
        /// None (0x8), Unknown (0xc) and any unlisted code fall to Unknown.
        /// </summary>
        public ErrorMessageCategory GetMessageCategory()
        {
            switch (Error)
            {
                case CannotSave: return ErrorMessageCategory.CannotSave;
                case InitializationFailed:
                case ConversionFailed:
                case ExternalConvertingError: return ErrorMessageCategory.ConversionFailed;
                default: return ErrorMessageCategory.Unknown;
            }
        }

        /// <summary>
        /// This compares Error; a null operand equals only another null.
        /// </summary>
        public static bool operator ==(ConversionError firstError, ConversionError secondError)
        {
            if (ReferenceEquals(firstError, null) || ReferenceEquals(secondError, null))
            {
                return ReferenceEquals(firstError, secondError);
            }
            return firstError.Error == secondError.Error;
        }

        public static bool operator !=(ConversionError firstError, ConversionError secondError)
        {
            return !(firstError == secondError);
        }

        public bool Equals(ConversionError other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.Error == Error;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact type, so a derived instance is never equal here, even with the
            // same Error.
            if (obj.GetType() != typeof (ConversionError))
            {
                return false;
            }
            return Equals((ConversionError) obj);
        }

        public static implicit operator ConversionError(uint code)
        {
            return new ConversionError {Error = code};
        }

        public override int GetHashCode()
        {
            // Hashes only Error, which matches the value equality above.
            return Error.GetHashCode();
        }
    }
}
