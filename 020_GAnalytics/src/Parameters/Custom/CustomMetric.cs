/*
 * Custom metric whose key is "cm" plus the index; for example, index 3 with 42 renders "cm3=42".
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.Custom
{
	public class CustomMetric<T> : AParameter<T> 
	{
		public CustomMetric(int number, T value, IParameterValidator<T> validator)
			: base("cm" + number, value, validator)
		{}

		public CustomMetric(int number, T value)
			: base("cm" + number, value)
		{}
	}
}
