/*
 * Builds the table that AnalyticCollector uses to turn each migration event into an event hit. The
 * three migration events share the category "FVC migration", each gets its own action name, and
 * each uses the first passed parameter as the label.
 */
using System.Collections.Generic;
using MigrationTool.Analytics.Parameters;
using MigrationTool.Utils;

namespace MigrationTool.Analytics
{
    public class Mapper
    {
        public Dictionary<ApplicationEvents, AnalyticCollector.ParamsFunc> GetMapping()
        {
            // InexistingEvent has no entry here, so sending it through a collector built from this
            // table throws NotSupportedException.
            return new Dictionary<ApplicationEvents, AnalyticCollector.ParamsFunc>()
                       {
                           {ApplicationEvents.MigrationStart, (parameters) =>
                                                                  {
                                                                      // The first parameter is turned to text and passed
                                                                      // through Truncate(330); a null first parameter
                                                                      // gives an empty label, which is then left out of
                                                                      // the request. Calling with no parameters at all
                                                                      // throws IndexOutOfRangeException, because
                                                                      // parameters[0] is read.
                                                                      return new EventHit("FVC migration", "migration_start",
                                                                              (parameters[0]?.ToString().Truncate(330) ?? ""));
                                                                  }
                           },
                           { ApplicationEvents.MigrationSuccess, (parameters) =>
                                                                  {
                                                                      return new EventHit("FVC migration", "migration_success",
                                                                              (parameters[0]?.ToString().Truncate(330) ?? ""));
                                                                  }
                           },
                           { ApplicationEvents.MigrationFail, (parameters) =>
                                                                  {
                                                                      return new EventHit("FVC migration", "migration_fail",
                                                                              (parameters[0]?.ToString().Truncate(330) ?? ""));
                                                                  }
                           },
                       };
        }
    }
}
