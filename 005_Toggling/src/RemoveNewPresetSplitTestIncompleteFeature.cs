namespace Toggling
{
    public class RemoveNewPresetSplitTestIncompleteFeature : CommandLineBasedIncompleteFeature
    {
        public RemoveNewPresetSplitTestIncompleteFeature() : base("RemoveNewPresetSplitTestIncompleteFeature") { }
    }
}
