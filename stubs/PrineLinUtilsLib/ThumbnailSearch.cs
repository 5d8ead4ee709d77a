// Stand-in for the engine's PrineLinUtilsLib frame search: keeps the source it is given; it finds no frame.
namespace PrineLinUtilsLib
{
    public class ThumbnailSearch
    {
        private object _source;

        public int Progress { get; private set; }

        public void SetSource(object source)
        {
            _source = source;
        }

        public void Search()
        {
            Progress = -1;
        }

        public object Read()
        {
            return null;
        }

        public void Close()
        {
            _source = null;
        }
    }
}
