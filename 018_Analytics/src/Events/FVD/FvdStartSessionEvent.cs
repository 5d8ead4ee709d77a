/*
 * Copies a dictionary of setted variants into a list of RollExperimentEvent.SettedVariant, keeping
 * the dictionary's enumeration order. Each read of Parameters returns a new anonymous object whose
 * only member, setted_startup_ab_tests, is that list.
 */
using System.Collections.Generic;

namespace Analytics.Events.FVD
{
    using Common;

    public class FvdStartSessionEvent : IEvent
    {
        private readonly List<RollExperimentEvent.SettedVariant> _list = new List<RollExperimentEvent.SettedVariant>();

        public FvdStartSessionEvent(Dictionary<string, string> settedVariants)
        {
            _list.Clear();
            foreach(var variant in settedVariants) {
                _list.Add(new RollExperimentEvent.SettedVariant(variant.Key, variant.Value));
            }
        }

        public object Parameters => new
        {
            setted_startup_ab_tests = _list,
        };
    }
}
