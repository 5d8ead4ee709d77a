namespace Toggling
{
    public class FreeFvdConfigToggle : IConfigToggle
    {
#if FreeFvd
        public bool IsEnabled => true;
#else
        public bool IsEnabled => false;
#endif
    }
}
