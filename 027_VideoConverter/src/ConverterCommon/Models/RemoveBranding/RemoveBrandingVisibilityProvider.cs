using System;

namespace ConverterCommon.Models.RemoveBranding
{
    /// <summary>
    /// The offer shows while the output would be branded (the program's branding decision).
    /// </summary>
    public class RemoveBrandingVisibilityProvider : IRemoveBrandingVisibilityProvider
    {
        private readonly Func<bool> _needToAddBranding;

        public RemoveBrandingVisibilityProvider(Func<bool> needToAddBranding)
        {
            _needToAddBranding = needToAddBranding;
        }

        public bool IsNeedToShow
        {
            get { return _needToAddBranding(); }
        }
    }
}
