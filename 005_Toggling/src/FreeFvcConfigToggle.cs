namespace Toggling
{
    public class FreeFvcConfigToggle : IConfigToggle
    {
#if FreeFvc
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}
