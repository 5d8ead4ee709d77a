/*
 * Shared base for purchasable packs: it holds the factory for the modal offer window and runs the
 * install flow that the subclasses hand off to. A subclass builds its install view models, then
 * calls one of the two InstallInternal overloads. One overload takes a ready legacy wizard; the
 * other takes a function that builds a view-models factory from a "set next view model" callback.
 * Both overloads create the offer view and relay its drag events as the pack's own. Both close the
 * view when activation completes, log any exception and report it through InstallFailed, and then
 * raise InstallComplete.
 */
using System;
using System.Windows;
using Common.Models.Packs;
using VideoConverter.ViewModels;
using NLog;
using VideoConverter.ViewModels.Packs.Install;
using VideoConverter.ViewModels.Packs.Install.Wizard;
using LogLevel = NLog.LogLevel;
using VideoConverter.Views;

namespace VideoConverter.Models.Packs
{
    public abstract class BasePack : IPack
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set once in the constructor, which rejects null, so both install paths can call Create
        /// without a check.
        /// </summary>
        private readonly IPackOfferViewFactory _packOfferViewFactory;

        public abstract Uri PackSiteUri { get; }
        
        public abstract void Install(string eventSource, object owner = null);
        
        /// <summary>
        /// Returns a function that, given the callback for switching to the next view model, builds
        /// the pack's install view-models factory; it receives the event source so implementations
        /// can pass it on.
        /// </summary>
        protected abstract Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(
            string eventSource);

        protected BasePack(IPackOfferViewFactory packOfferViewFactory)
        {
            _packOfferViewFactory = packOfferViewFactory ?? 
                throw new ArgumentNullException(nameof(packOfferViewFactory));
        }

        public event EventHandler DragMoveStartedEvent;
        public event EventHandler DragMoveFinishedEvent;
        public event EventHandler InstallComplete;
        public event Action InstallFailed;

        /// <summary>
        /// Wizard-based path: the offer view is bound to the wizard's container view model, and the
        /// wizard's ActivationCompleted event closes that view.
        /// </summary>
        protected void InstallInternal(ILegacyPackWizard legacyPackWizard, object owner)
        {
            try
            {
                var packOfferView = _packOfferViewFactory.Create(owner, legacyPackWizard.ContainerViewModel);
                packOfferView.DragMoveStartedEvent += OnDragMoveStartedEvent;
                packOfferView.DragMoveFinishedEvent += OnDragMoveFinishedEvent;

                // Attached before Start and before the view is shown, so an activation raised at
                // any later point closes the view.
                legacyPackWizard.ActivationCompleted += (s, e) =>
                {
                    packOfferView.CloseWindow();
                };

                legacyPackWizard.Start();

                packOfferView.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.LogException(LogLevel.Error, "Error on install pack " + ex, ex);
                OnInstallFailed();
            }

            // Outside the try block, so InstallComplete is raised after a successful run and also
            // after an exception has been logged and InstallFailed raised; on failure, listeners
            // of both events see both.
            OnInstallComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Function-based path: ShowOffer builds the main view model and the view, and the error
        /// handling and completion event match the wizard overload.
        /// </summary>
        protected void InstallInternal(
			Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, 
			object owner)
        {

            try
            {
				ShowOffer(createInstallViewModelsFactory, owner);
            }
            catch (Exception ex)
            {
                Logger.LogException(LogLevel.Error, "Error on install pack " + ex, ex);
                OnInstallFailed();
            }

            OnInstallComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Builds an InstallPackMainViewModel from the factory function, binds it to a new offer
        /// view, and closes the view once that view model reports ActivationCompleted.
        /// </summary>
        private void ShowOffer(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, object owner)
        {
			var installPackMainViewModel = new InstallPackMainViewModel(createInstallViewModelsFactory);
			var packOfferView = _packOfferViewFactory.Create(owner, installPackMainViewModel);
			packOfferView.DragMoveStartedEvent += OnDragMoveStartedEvent;
			packOfferView.DragMoveFinishedEvent += OnDragMoveFinishedEvent;

			installPackMainViewModel.ActivationCompleted += (s, e) =>
            {
				packOfferView.CloseWindow();
            };

            packOfferView.ShowDialog();
        }

        /// <summary>
        /// Re-raises the view's drag event with this pack as sender and empty arguments, so
        /// subscribers never see the view itself.
        /// </summary>
        private void OnDragMoveStartedEvent(object sender, EventArgs e)
        {
            DragMoveStartedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void OnDragMoveFinishedEvent(object sender, EventArgs e)
        {
            DragMoveFinishedEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void OnInstallComplete(EventArgs e)
        {
            InstallComplete?.Invoke(this, e);
        }

        private void OnInstallFailed()
        {
            InstallFailed?.Invoke();
        }
    }
}
