using System;

namespace Common.Models.Packs
{
    /// <summary>
    /// A paid pack the program offers: Install shows its offer and activation.
    /// </summary>
    public interface IPack
    {
        event EventHandler DragMoveStartedEvent;

        event EventHandler DragMoveFinishedEvent;

        event EventHandler InstallComplete;

        event Action InstallFailed;

        Uri PackSiteUri { get; }

        void Install(string eventSource, object owner = null);
    }
}
