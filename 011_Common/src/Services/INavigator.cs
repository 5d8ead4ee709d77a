using System;

namespace Common.Services
{
    /// <summary>
    /// Opens and closes the windows that show view models.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// Raised with the view model once its window is shown.
        /// </summary>
        event Action<object> WindowShown;

        /// <summary>
        /// Opens the window mapped to the view model's type modally; returns when it closes.
        /// </summary>
        void NavigateTo(object viewModel);

        /// <summary>
        /// Closes the window showing this view model instance.
        /// </summary>
        void CloseByInstance(object viewModel);

        /// <summary>
        /// Closes the window showing this view model.
        /// </summary>
        void Close(object viewModel);
    }
}
