// Stand-in for the engine's PrineLinUtilsLib resize transform: hands back the data it is given.
namespace PrineLinUtilsLib
{
    public class TransformResize
    {
        private object _data;

        public int PixelFormat { get; set; }

        public void SetPadColor(int red, int green, int blue)
        {
        }

        public void SetCrop(int mode, int left, int top, int right, int bottom)
        {
        }

        public void PutData(object data)
        {
            _data = data;
        }

        public object GetData()
        {
            return _data;
        }
    }
}
