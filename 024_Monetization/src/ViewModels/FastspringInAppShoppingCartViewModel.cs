/*
 * View model for the shopping-cart in-app payment window. It forwards the view's commands to
 * InAppPaymentModel, always tagging them with "FS" and the purchase form source. It switches the
 * view from a loading animation to the embedded browser once opening completes. It also records a
 * completed order in FastspringOrderCompleted, which InAppOpener reads after navigation.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using Common.Commands;
using Monetization.Model;
using Monetization.Services.TextProviders.InApp;
using Point = System.Drawing.Point;

namespace Monetization.ViewModels
{
    public class FastspringInAppShoppingCartViewModel : ViewModelBase, IInAppPaymentViewModel
    {
        private readonly InAppPaymentModel _inAppPaymentModel;
        private readonly string _purchaseFormSource;
        private Point _scrollPosition;
        /// <summary>
        /// Starts as true, so the animation shows and the browser control stays hidden until
        /// InAppOpeningCompleted runs.
        /// </summary>
        private bool _isAnimationVisible = true;

        public FastspringInAppShoppingCartViewModel(
            IInAppPaymentTextProvider textProvider,
            InAppPaymentModel inAppPaymentModel,
            ShoppingCartOfferDescriptionViewModel offerDescription,
            string purchaseFormSource)
        {
            OfferDescription = offerDescription;
            _inAppPaymentModel = inAppPaymentModel;
            _purchaseFormSource = purchaseFormSource;

            Title = textProvider.Title;
        }

        /// <summary>
        /// Each command getter returns a new DelegateCommand every time it is read; none are
        /// cached.
        /// </summary>
        public ICommand InAppOpeningCompletedCommand
        {
            get {return new DelegateCommand(InAppOpeningCompleted); }
        }

        public ICommand OpeningInterruptedCommand
        {
            get { return new DelegateCommand(OpeningInterrupted); }
        }

        public ICommand InAppOpeningStartedCommand
        {
            get { return new DelegateCommand(InAppOpeningStarted); }
        }

        public ICommand PaymentSystemSelectedCommand
        {
            get
            {
                return new DelegateCommand<string>(
                    paymentSystem =>
                        _inAppPaymentModel.SelectPaymentSystem(paymentSystem));
            }
        }

        public ICommand InAppWindowClosedCommand
        {
            get { return new DelegateCommand(_inAppPaymentModel.InAppClosed); }
        }

        public ICommand PopupClosedCommand
        {
            get { return new DelegateCommand(_inAppPaymentModel.CloseInApp); }
        }

        /// <summary>
        /// Sets the only flag that InAppOpener reports back through its isCompleted out parameter.
        /// </summary>
        public ICommand PopupOrderCompletedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    FastspringOrderCompleted = true;
                });
            }
        }

        public ICommand PaymentSystemChooseCommand
        {
            get
            {
                return new DelegateCommand<string>(
                    paymentSystem =>
                        _inAppPaymentModel.PaymentSystemChoose(paymentSystem));
            }
        }

        public ICommand HandleErrorCommand
        {
            get
            {
                return new DelegateCommand<string>(
                    errorMessage =>
                        _inAppPaymentModel.HandleError(errorMessage));
            }
        }

        public ICommand DocumentLoadedCommand
        {
            get { return new DelegateCommand<Uri>(DocumentLoadedCommandExecute); }
        }

        public string Title { get; }

        /// <summary>
        /// A new Uri is built from the model's target link on each read. A string that is not an
        /// absolute URI makes the getter throw.
        /// </summary>
        public Uri TargetUrl
        {
            get { return new Uri(_inAppPaymentModel.TargetLink); }
        }

        public bool FastspringOrderCompleted { get; private set; }

        public ShoppingCartOfferDescriptionViewModel OfferDescription { get; }

        public bool IsAnimationVisible
        {
            get { return _isAnimationVisible; }
            // IsInAppWebBrowserControlVisible is derived from this value, so both change
            // notifications are raised here to keep the bindings in step.
            set
            {
                _isAnimationVisible = value;
                OnPropertyChanged(nameof(IsAnimationVisible));
                OnPropertyChanged(nameof(IsInAppWebBrowserControlVisible));
            }
        }

        public bool IsInAppWebBrowserControlVisible
        {
            get { return !IsAnimationVisible; }
        }

        /// <summary>
        /// This uses System.Drawing.Point, whose coordinates are integers.
        /// </summary>
        public Point ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                _scrollPosition = value;
                OnPropertyChanged(nameof(ScrollPosition));
            }
        }

        /// <summary>
        /// The order of steps is: report the completed load to the model, then hide the animation
        /// (which shows the browser), then scroll the page 100 units down.
        /// </summary>
        private void InAppOpeningCompleted()
        {
            _inAppPaymentModel.LoadCompleted("FS", _purchaseFormSource);
            IsAnimationVisible = false;
            ScrollPosition = new Point(0, 100);
        }

        private void DocumentLoadedCommandExecute(Uri uri)
        {
            _inAppPaymentModel.DocumentLoaded(uri);
        }

        /// <summary>
        /// Always reports the interruption reason as "Other". Through the handler InAppOpener
        /// attaches to the model, this can open the checkout in the browser.
        /// </summary>
        private void OpeningInterrupted()
        {
            _inAppPaymentModel.InterruptOpeningInApp("Other", "FS", _purchaseFormSource);
        }

        private void InAppOpeningStarted()
        {
            _inAppPaymentModel.StartOpeningInApp("FS", _purchaseFormSource);
        }
    }
}
