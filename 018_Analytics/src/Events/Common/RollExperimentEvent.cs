namespace Analytics.Events.Common
{
    public class RollExperimentEvent : IEvent
    {
        /// <summary>
        /// One split test and the variant it was set to.
        /// </summary>
        public class SettedVariant
        {
            public SettedVariant(string name, string variant)
            {
                Name = name;
                Variant = variant;
            }

            public string Name { get; }
            public string Variant { get; }
        }
    }
}
