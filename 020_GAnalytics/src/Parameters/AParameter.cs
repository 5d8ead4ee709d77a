/*
 * Base for every single key=value field. It validates the raw value once at construction, stores
 * it as a string, and renders it URL-escaped.
 */
using System;

using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters
{
	public class AParameter<T> : IParameter
	{
		public AParameter(string key, T value, IParameterValidator<T> validator)
		{
			if (String.IsNullOrEmpty(key)) 
				throw new TypeInitializationException("GAnalytics.AParameter", new ArgumentException("key argument must be non-empty", "key"));

			// A null value skips validation and becomes empty, so the field is later left out
			// entirely.
			if (value != null && !validator.IsValid(value))
				throw new TypeInitializationException("GAnalytics.AParameter", new ArgumentException("value parameter is not valid", "value"));
			
			_key = key;
			_value = value == null ? string.Empty : value.ToString();
		}

		public AParameter(string key, T value)
			: this(key, value, new AlwaysPassValidator<T>())
		{}

		private readonly string _key;

		private readonly string _value;
	
		public string GetEscapedString()
		{
			// For example, key "ea" with value "click me" gives "ea=click%20me", while an empty
			// value yields an empty string.
			return string.IsNullOrEmpty(_value) ? string.Empty : Uri.EscapeDataString(_key) + "=" + Uri.EscapeDataString(_value);
		}
	}
}
