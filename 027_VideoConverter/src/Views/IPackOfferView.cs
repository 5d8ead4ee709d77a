using System;
using Dravoto.CustomControls;

namespace VideoConverter.Views
{
    /// <summary>
    /// The window a pack's offer and activation are shown in.
    /// </summary>
    public interface IPackOfferView : IDragStartStopHandler
    {
        void CloseWindow(object sender = null, EventArgs args = null);

        bool? ShowDialog();
    }
}
