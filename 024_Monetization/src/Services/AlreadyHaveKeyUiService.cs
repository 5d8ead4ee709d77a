/*
 * Owns one key-entry view model and moves it through the navigator. InitializeViewModel must run
 * exactly once first: it creates the view model and routes its accept, key-change, cancel and
 * reactivate events to the given result handler. Only after that can ShowEnterKey, CloseEnterKey
 * and ApplyKeyValidationResult be called. Calling any of them earlier throws
 * InvalidOperationException, and so does a second initialization.
 */
using System;
using Common.Services;
using Common.Tools;
using Monetization.ResultHandlers;
using Monetization.Services.TextProviders;
using Monetization.ViewModels;

namespace Monetization.Services
{
    public class AlreadyHaveKeyUiService : IAlreadyHaveKeyUiService, IAlreadyHaveKeyUiServiceSpy
    {
        public AlreadyHaveKeyUiService( INavigator navigator )
        {
            _navigator = navigator;
        }

        public IAlreadyHaveKeyViewModel AlreadyHaveKeyViewModel { get; private set; }

        public void InitializeViewModel( IAlreadyHaveKeyTextProvider textProvider, IAlreadyHaveKeyResultHandler resultHandler )
        {
            // The guard keeps the handler from being wired to two view models.
            if( _isInitialized )
            {
                throw new InvalidOperationException( "Already initialized" );
            }

            _isInitialized = true;
            AlreadyHaveKeyViewModel = new AlreadyHaveKeyViewModel( textProvider );
            // Handlers are attached here and never detached, so the result handler stays
            // referenced for as long as the view model lives.
            AlreadyHaveKeyViewModel.OnAcceptButtonClicked += resultHandler.HandleEnteredKeyAccept;
            AlreadyHaveKeyViewModel.OnKeyPropertyChanged += resultHandler.HandleKeyChanged;
            AlreadyHaveKeyViewModel.OnCancel += resultHandler.HandleCancel;
            AlreadyHaveKeyViewModel.OnReactivateLinkClicked += resultHandler.HandleReactivateKey;
        }

        public void ShowEnterKey()
        {
            EnsureInitialized();
            _navigator.NavigateTo( AlreadyHaveKeyViewModel );
        }

        public void CloseEnterKey()
        {
            EnsureInitialized();
            // Closes the same instance that ShowEnterKey navigated to, which is found by
            // reference.
            _navigator.CloseByInstance( AlreadyHaveKeyViewModel );
        }

        public void ApplyKeyValidationResult( KeyValidationResult keyValidationResult )
        {
            EnsureInitialized();

            // The key is written back only when the validated key differs from the displayed one,
            // so an unchanged key is not reassigned. The result is set after the key so that both
            // describe the same key.
            if( !AlreadyHaveKeyViewModel.Key.Equals( keyValidationResult.Key ) )
            {
                AlreadyHaveKeyViewModel.Key = keyValidationResult.Key;
            }

            AlreadyHaveKeyViewModel.KeyValidationResult = keyValidationResult;
        }

        private void EnsureInitialized()
        {
            if( !_isInitialized )
            {
                throw new InvalidOperationException( "Not initialized" );
            }
        }

        private readonly INavigator _navigator;
        private bool _isInitialized;
    }
}
