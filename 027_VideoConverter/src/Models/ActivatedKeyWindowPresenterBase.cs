/*
 * Presents the key-activation window from an owner and a view model that are set from outside
 * before each showing. ShowIfNeeded builds a fresh ActivatedKeyWindow from them and shows it
 * modally. Because ShowDialog blocks, PopupShown fires only after the user closes the dialog.
 */
using System;
using System.Windows;
using Common.Features;
using Common.Models;
using Dravoto.CustomControls;
using GAnalytics;
using VideoConverter.ViewModels;
using VideoConverter.Views.Packs;

namespace VideoConverter.Models
{
    public class ActivatedKeyWindowPresenterBase : IBindablePresenter
    {
        #region Fields

        private Window _owner;
        private Common.ViewModels.ViewModelBase _viewModel;
        private Window _window;

        #endregion Fields

        #region Events

        public event EventHandler PopupShown;

        #endregion Events

        public object Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // The cast lets null through but throws InvalidCastException for any non-Window
                // value.
                _owner = (Window)value;
            }
        }

        public object DataContext
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = (Common.ViewModels.ViewModelBase)value;
            }
        }

        public void ShowIfNeeded()
        {
            // A new window is created on each call, and Close acts on the most recent one, so
            // Close needs ShowIfNeeded to have run first.
            _window = new ActivatedKeyWindow
            {
                Owner = _owner,
                DataContext = _viewModel
            };

            _window.ShowDialog();

            // ShowDialog has returned by this point, so subscribers are notified after the dialog
            // is dismissed, not when it appears.
            PopupShown?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            _window.Close();
        }
    }
}
