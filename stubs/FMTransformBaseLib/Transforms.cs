// Stand-in for the engine's FMTransformBaseLib COM library: the transform coclasses keep their settings and pass data through unchanged.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FMTransformBaseLib
{
    [ComImport, Guid("6B17FC28-1C8A-461A-9BD9-781F46F2FF01")]
    public interface TransformBase
    {
        void PutData([MarshalAs(UnmanagedType.IUnknown)] object data);
        object GetData();
    }

    [ComImport, Guid("6B17FC28-1C8A-461A-9BD9-781F46F2FF02")]
    public interface ITransformQueue : TransformBase
    {
        void Add(TransformBase transform);
        TransformBase GetAt(int index);
        int GetCount();
    }

    [ComImport, Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80"), CoClass(typeof(TransformQueueClass))]
    public interface TransformQueue : ITransformQueue { }

    [ComImport, Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240"), CoClass(typeof(TransformResizeClass))]
    public interface TransformResize : TransformBase
    {
        int Width { get; }
        int Height { get; }
        int PixelFormat { get; set; }
        FM_ASPECT_MODE AspectMode { get; set; }
        void InitBySampleAspect(int newWidth, int newHeight, int newSampleAspectX, int newSampleAspectY);
        void InitByCodecFormat(object format);
        void SetPadColor(int r, int g, int b);
        void SetCrop(int mode, int left, int top, int right, int bottom);
    }

    [ComImport, Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80"), CoClass(typeof(TransformRotateClass))]
    public interface TransformRotate : TransformBase
    {
        int RotateMode { get; set; }
    }

    [ComImport, Guid("27CB0CB2-ABC2-41A8-8A43-211163A92CD9"), CoClass(typeof(TransformAudioFadeClass))]
    public interface TransformAudioFade : TransformBase
    {
        int VolumeStart { get; set; }
        int VolumeEnd { get; set; }
        void SetTimeAction(long timeStart, long timeEnd);
    }

    [ComImport, Guid("A539DC29-FE52-433B-81D7-34D79149E534"), CoClass(typeof(TransformFrameRateClass))]
    public interface TransformFrameRate : TransformBase
    {
        double OutputFramerate { get; set; }
    }

    [ComImport, Guid("6B17FC28-1C8A-461A-9BD9-781F46F2FF03"), CoClass(typeof(TransformSubtitleClass))]
    public interface TransformSubtitle : TransformBase
    {
        int BackgroundColor { get; set; }
        string Text { get; set; }
    }

    public class TransformBaseClass : TransformBase
    {
        object _data;

        public virtual void PutData(object data) { _data = data; }
        public virtual object GetData() { return _data; }
    }

    public class TransformQueueClass : TransformBaseClass, TransformQueue
    {
        readonly List<TransformBase> _transforms = new List<TransformBase>();

        public void Add(TransformBase transform) { _transforms.Add(transform); }
        public TransformBase GetAt(int index) { return _transforms[index]; }
        public int GetCount() { return _transforms.Count; }

        public override void PutData(object data)
        {
            foreach (var transform in _transforms)
            {
                transform.PutData(data);
                data = transform.GetData();
            }
            base.PutData(data);
        }
    }

    public class TransformResizeClass : TransformBaseClass, TransformResize
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int PixelFormat { get; set; }
        public FM_ASPECT_MODE AspectMode { get; set; }

        public void InitBySampleAspect(int newWidth, int newHeight, int newSampleAspectX, int newSampleAspectY)
        {
            Width = newWidth;
            Height = newHeight;
        }

        public void InitByCodecFormat(object format)
        {
            var video = format as WelroTo.FormatCodecVideo;
            if (video != null)
                InitBySampleAspect(video.Width, video.Height, video.AspectX, video.AspectY);
        }

        public void SetPadColor(int r, int g, int b) { }
        public void SetCrop(int mode, int left, int top, int right, int bottom) { }
    }

    public class TransformRotateClass : TransformBaseClass, TransformRotate
    {
        public int RotateMode { get; set; }
    }

    public class TransformAudioFadeClass : TransformBaseClass, TransformAudioFade
    {
        public int VolumeStart { get; set; }
        public int VolumeEnd { get; set; }
        public long TimeStart { get; private set; }
        public long TimeEnd { get; private set; }

        public void SetTimeAction(long timeStart, long timeEnd)
        {
            TimeStart = timeStart;
            TimeEnd = timeEnd;
        }
    }

    public class TransformFrameRateClass : TransformBaseClass, TransformFrameRate
    {
        public double OutputFramerate { get; set; }
    }

    public class TransformSubtitleClass : TransformBaseClass, TransformSubtitle
    {
        public int BackgroundColor { get; set; }
        public string Text { get; set; }
    }
}
