using System;

namespace Common.Models
{
    /// <summary>
    /// Shows a popup when its conditions hold, and closes it.
    /// </summary>
    public interface IPresenter
    {
        event EventHandler PopupShown;

        void ShowIfNeeded();

        void Close();
    }
}
