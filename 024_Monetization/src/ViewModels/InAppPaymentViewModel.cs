/*
 * View model for the plain in-app payment window of a single payment system. It forwards the
 * view's commands to InAppPaymentModel, tagged with the two-letter payment system and the purchase
 * form source given to the constructor. It differs from the shopping-cart view model in three
 * ways: it has no offer description, no order-completed flag and no derived browser-visibility
 * property.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Commands;
using Monetization.Model;
using Monetization.Services.TextProviders.InApp;
using Point = System.Windows.Point;

namespace Monetization.ViewModels
{
    public class InAppPaymentViewModel : ViewModelBase, IInAppPaymentViewModel
    {
        private readonly InAppPaymentModel _inAppPaymentModel;
        private readonly string _paymentSystemTwoLetters;
        private readonly string _purchaseFormSource;
        /// <summary>
        /// Starts as true. InAppOpeningCompleted sets it to false once the in-app page has loaded.
        /// </summary>
        private bool _isAnimationVisible = true;
        /// <summary>
        /// This uses System.Windows.Point, whose coordinates are doubles, unlike the shopping-cart
        /// view model.
        /// </summary>
        private Point _scrollPosition;

        public InAppPaymentViewModel(
            IInAppPaymentTextProvider textProvider,
            InAppPaymentModel inAppPaymentModel,
            string paymentSystemTwoLetters,
            string purchaseFormSource)
        {
            Title = textProvider.Title;
            _inAppPaymentModel = inAppPaymentModel;
            _paymentSystemTwoLetters = paymentSystemTwoLetters;
            _purchaseFormSource = purchaseFormSource;
        }

        /// <summary>
        /// Each command getter returns a new DelegateCommand every time it is read; none are
        /// cached.
        /// </summary>
        public ICommand InAppOpeningCompletedCommand
        {
            get { return new DelegateCommand(InAppOpeningCompleted); }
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

        public ICommand PaymentSystemChooseCommand
        {
            get
            {
                return new DelegateCommand<string>(
                    paymentSystem =>
                        _inAppPaymentModel.PaymentSystemChoose(paymentSystem));
            }
        }

        public ICommand DocumentLoadedCommand
        {
            get { return new DelegateCommand<Uri>(DocumentLoadedCommandExecute); }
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

        public string Title { get; }

        /// <summary>
        /// A new Uri is built from the model's target link on each read. A string that is not an
        /// absolute URI makes the getter throw.
        /// </summary>
        public Uri TargetUrl
        {
            get { return new Uri(_inAppPaymentModel.TargetLink); }
        }

        public bool IsAnimationVisible
        {
            get { return _isAnimationVisible; }
            // Only this property is notified. The view has to derive any browser visibility from
            // it itself.
            set
            {
                _isAnimationVisible = value;
                OnPropertyChanged(nameof(IsAnimationVisible));
            }
        }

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
        /// The order of steps is: report the completed load with this window's payment system, then
        /// hide the animation, then scroll the page 100 units down.
        /// </summary>
        private void InAppOpeningCompleted()
        {
            _inAppPaymentModel.LoadCompleted(_paymentSystemTwoLetters, _purchaseFormSource);
            IsAnimationVisible = false;
            ScrollPosition = new Point(0, 100);
        }

        private void DocumentLoadedCommandExecute(Uri uri)
        {
            _inAppPaymentModel.DocumentLoaded(uri);
        }

        /// <summary>
        /// Always reports the interruption reason as "Other", together with the payment system
        /// letters.
        /// </summary>
        private void OpeningInterrupted()
        {
            _inAppPaymentModel.InterruptOpeningInApp("Other", _paymentSystemTwoLetters, _purchaseFormSource);
        }

        private void InAppOpeningStarted()
        {
            _inAppPaymentModel.StartOpeningInApp(_paymentSystemTwoLetters, _purchaseFormSource);
        }
    }
}
