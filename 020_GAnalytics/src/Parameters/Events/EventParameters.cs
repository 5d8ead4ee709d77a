/*
 * Groups event fields in a fixed order: category, then action, then label and value where they are
 * given.
 */
using System.Collections.Generic;

namespace GAnalytics.Parameters.Events
{
	public class EventParameters : ParameterSet
	{
		/// <summary>
		/// The value must be non-negative or EventValue throws; a null label is dropped when
		/// rendered, leaving "ec=a&amp;ea=b&amp;ev=5".
		/// </summary>
		public EventParameters(string category, string action, string label, int value)
			:	base(new List<IParameter>
			             {
				             new EventCategory(category),
				             new EventAction(action),
							 new EventLabel(label),
				             new EventValue(value)
			             })
		{}

		public EventParameters(string category, string action)
			: base(new List<IParameter>
					   {
						   new EventCategory(category),
						   new EventAction(action)
					   })
		{}

		public EventParameters(string category, string action, string label)
			: base(new List<IParameter>
					   {
						   new EventCategory(category),
						   new EventAction(action),
						   new EventLabel(label)
					   })
		{}
	}
}
