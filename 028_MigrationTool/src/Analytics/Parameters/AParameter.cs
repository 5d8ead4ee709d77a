/*
 * Holds one key=value pair of the request. The value is checked by a validator when the pair is
 * built, stored as text, and later written URL-escaped.
 */
using System;
using MigrationTool.Analytics.Validators;

namespace MigrationTool.Analytics.Parameters
{
    public class AParameter<T> : IParameter
    {
        private readonly string _key;
        private readonly string _value;

        public AParameter(string key, T value, IParameterValidator<T> validator)
        {
            // A null value skips validation and is stored as an empty string; an invalid value
            // throws TypeInitializationException wrapping an ArgumentException.
            if (value != null && !validator.IsValid(value))
            {
                throw new TypeInitializationException(GetType().FullName, new ArgumentException("parameter is not valid", "value"));
            }
            _key = key;
            _value = value == null ? string.Empty : value.ToString();
        }

        public AParameter(string key, T value) : this(key, value, new AlwaysPassValidator<T>())
        {
             
        }
         
        public string GetEscapedString()
        {
            // An empty value writes nothing, so ParameterSet drops it and the key is left out
            // entirely.
            if (string.IsNullOrEmpty(_value))
            {
                return string.Empty;
            }
            return Uri.EscapeDataString(_key) + "=" + Uri.EscapeDataString(_value);
        }
    }
}
