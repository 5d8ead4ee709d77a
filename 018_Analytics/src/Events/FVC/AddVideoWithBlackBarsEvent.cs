/*
 * Event recording whether an added video has black bars, fixed at construction.
 */
namespace Analytics.Events.FVC
{
    public class AddVideoWithBlackBarsEvent : IEvent
    {
        public AddVideoWithBlackBarsEvent(bool hasBlackBars)
        {
            HasBlackBars = hasBlackBars;
        }

        public bool HasBlackBars { get; }
    }
}
