/*
 * Reads the recorded payment experiments from a registry store. GetExperiments opens a read-only
 * session, turns each stored value name and its string value into a PaymentExperimentInfo, and
 * closes the session before returning. An empty store gives an empty list.
 */
using System.Collections.Generic;
using System.Windows.Data;
using Common.Experiments.Tools;
using Common.Tools;
using VideoConverter.Monetization.Analytics;

namespace VideoConverter.Tools.Experiments
{
    public class PaymentExperimentsFactory : IExperimentsFactory<IExperimentInfo>
    {
        readonly IRegedit _paymentsExperimentsRegistry;

        public PaymentExperimentsFactory(IRegedit paymentsExperimentsRegistry)
        {
            _paymentsExperimentsRegistry = paymentsExperimentsRegistry;
        }

        public IEnumerable<IExperimentInfo> GetExperiments()
        {
            // The list is filled completely inside the using block, so callers enumerate it after
            // the session is closed.
            var ret = new List<IExperimentInfo>();
            using (var session = _paymentsExperimentsRegistry.OpenReadonlySession())
            {
                foreach (var variantName in session.GetAllValues())
                {
                    var variantIndexString = session.GetValue(variantName, null);
                    // A value name with no readable value aborts the whole read with
                    // ValueUnavailableException, and no partial list is returned.
                    if (variantIndexString == null)
                        throw new ValueUnavailableException();
                    ret.Add(new PaymentExperimentInfo(variantName, variantIndexString));
                }
            }
            return ret;
        }
    }
}
