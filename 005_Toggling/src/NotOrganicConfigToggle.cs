namespace Toggling
{
    public class NotOrganicConfigToggle : IConfigToggle
    {
#if NotOrganic
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}
