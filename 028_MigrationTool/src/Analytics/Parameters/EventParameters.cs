/*
 * Groups an event's category, action and optional label in that order, so they are written as ec,
 * ea and el joined by '&'. Each part is validated as it is built, so an over-long value throws
 * inside these constructors.
 */
using System.Collections.Generic;

namespace MigrationTool.Analytics.Parameters
{
    public class EventParameters : ParameterSet
    {
        public EventParameters(string category, string action) : base(new List<IParameter>()
                                                                                         {
                                                                                             new EventCategory(category),
                                                                                             new EventAction(action),
                                                                                         })
        {

        }

        /// <summary>
        /// A null or empty label adds nothing; for example, ("FVC migration", "migration_start",
        /// "") writes only ec and ea.
        /// </summary>
        public EventParameters(string category, string action, string label)
            : base(new List<IParameter>()
                       {
                           new EventCategory(category),
                           new EventAction(action),
                           new EventLabel(label),
                       })
        {

        }
    }
}
