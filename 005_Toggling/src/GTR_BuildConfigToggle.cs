namespace Toggling
{
    public class GTR_BuildConfigToggle : IConfigToggle
    {
#if GTR_Build
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}
