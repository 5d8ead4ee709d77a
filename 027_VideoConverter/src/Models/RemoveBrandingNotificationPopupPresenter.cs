/*
 * Shows the remove-branding notification as a modal window, but only when none of the five checked
 * licenses is valid. The view model is created once in the constructor, with this presenter, the
 * start action and the analytics collector. Every showing makes a new window around that same view
 * model. PopupShown is raised just before the blocking ShowDialog call, so handlers run as the
 * popup appears.
 */
using System;
using System.Windows;
using Common.Models;
using Common.Tools.License;
using Common.Tools.Web;
using Common.Views;
using ConverterCommon.ViewModels;
using GAnalytics;
using VideoConverter.Models;
using VideoConverter.Tools.LicenseManagers;
using VideoConverter.ViewModels;

namespace VideoConverter.Models
{
    public class RemoveBrandingNotificationPopupPresenter : IPresenter
    {
        #region Fields

        private readonly Window _owner;
        private readonly ILicenseManagers _licenseManagers;
        private readonly RemoveBrandingNotificationPopupViewModel _viewModel;
        private Dravoto.CustomControls.NonRectWindow _window;

        #endregion Fields

        #region Events

        public event EventHandler PopupShown;

        #endregion Events

        public RemoveBrandingNotificationPopupPresenter(Window owner, Action startRemoveBrandingAction, AnalyticsCollectorBase collector
            , ILicenseManagers licenseManagers)
        {
            _owner = owner;
            _licenseManagers = licenseManagers;
            _viewModel = new RemoveBrandingNotificationPopupViewModel(this, startRemoveBrandingAction, collector);
        }

        public void ShowIfNeeded()
        {
            // The && chain stops at the first valid license, so any single valid license
            // suppresses the popup, and the managers after it are not queried.
            if (!_licenseManagers.GoldPackLicenseManager.EnsureLicenseIsValid()
                && !_licenseManagers.RemoveBrandingLicenseManager.EnsureLicenseIsValid()
                && !_licenseManagers.SubtitlePackLicenseManager.EnsureLicenseIsValid() 
                && !_licenseManagers.SuperSpeedPackLicenseManager.EnsureLicenseIsValid()
                && !_licenseManagers.WebPackLicenseManager.EnsureLicenseIsValid())
            {
                // A fresh window is created each time, and Close acts on the latest one, so Close
                // needs an earlier showing.
                _window = new RemoveBrandingNotificationPopupViewVer2 { Owner = _owner, DataContext = _viewModel };

                // The event is raised before ShowDialog because that call blocks until the window
                // closes.
                OnOnRemoveBrandingPopUpShow();
                _window.ShowDialog();
            }
        }

        public void Close()
        {
            _window.Close();
        }

        /// <summary>
        /// Being virtual lets a subclass change what happens when the popup is shown, including
        /// whether PopupShown is raised.
        /// </summary>
        protected virtual void OnOnRemoveBrandingPopUpShow()
        {
            PopupShown?.Invoke(this, EventArgs.Empty);
        }
    }
}
