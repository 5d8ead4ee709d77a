using System;
using System.Collections.Generic;
using Common.Services;

namespace VideoConverter.Tests.Helpers
{
    /// <summary>
    /// The windows the program shows, in order; User runs what the user does in each one.
    /// </summary>
    public class RecordingNavigator : INavigator
    {
        public readonly List<object> Shown = new List<object>();
        public Action<object> User = shown => { };
        public event Action<object> WindowShown;

        public void NavigateTo(object viewModel)
        {
            Shown.Add(viewModel);
            WindowShown?.Invoke(viewModel);
            User(viewModel);
        }

        public void CloseByInstance(object viewModel) { }
        public void Close(object viewModel) { }
    }
}
