/*
 * Custom dimension whose key is "cd" plus the index; for example, index 1 with "App" renders
 * "cd1=App".
 */
using GAnalytics.Parameters.Validation;


namespace GAnalytics.Parameters.Custom
{
	public class CustomDimension<T> : AParameter<T>
	{
		public CustomDimension(int number, T value, IParameterValidator<T> validator)
			: base("cd" + number, value, validator)
		{}

		public CustomDimension(int number, T value)
			: base("cd" + number, value)
		{}
	}
}
