namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public partial class DownloadProgressTextLineViewModel
    {
        private bool _isLast;
        private bool _visible;
    }
}
