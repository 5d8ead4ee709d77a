/*
 * Holds the selected variant of the experiment named gift; the enum members are the variants a
 * stored setting can select.
 */
namespace ProductUpdater.Model.Experiments
{
    public enum GiftExperimentVariants
    {
        With_Gift,
        Without_Gift,
        With_Nextday_Gift,
    }

    public class GiftExperiment<T> : IExperiment<GiftExperimentVariants>
    {
        public string Name { get; } = "gift";
        
        public GiftExperiment(GiftExperimentVariants variant)
        {
            Variant = variant;
        }
        
        public GiftExperimentVariants Variant { get; set; }
    }
}
