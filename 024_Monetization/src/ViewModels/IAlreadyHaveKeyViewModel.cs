using System;
using System.ComponentModel;
using System.Windows.Input;
using Common.ViewModels;
using Common.Tools;

namespace Monetization.ViewModels
{
    /// <summary>
    /// Represents the '"Already have a key" dialog' view model.
    /// </summary>
    public interface IAlreadyHaveKeyViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Key typed by the user.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the text which will be shown on top of dialog.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Disables input, for example while a key is being checked.
        /// </summary>
        bool IsEnterKeyFieldDisabled { get; set; }

        /// <summary>
        /// Indicates if Typed key is Valid or not in sense of other system and misuse
        /// </summary>
        KeyValidationResult KeyValidationResult { get; set; }

        /// <summary>
        /// Indicates if entering key is okay and we can move to installation
        /// </summary>
        bool IsCheckmarkVisible { get; }

        /// <summary>
        /// Shown when the key fails validation, the opposite of the checkmark.
        /// </summary>
        bool IsCrossVisible { get; }

        /// <summary>
        /// Raised with the key when the user accepts it.
        /// </summary>
        event Action<string> OnAcceptButtonClicked;
        /// <summary>
        /// Raised with the new text each time the key changes.
        /// </summary>
        event Action<string> OnKeyPropertyChanged;
        /// <summary>
        /// Raised with the key when reactivation is requested.
        /// </summary>
        event Action<string> OnReactivateLinkClicked;

        ICommand EnterKeyCommand { get; }

        ICommand AcceptCommand { get; }
        ICommand CloseCommand { get; }

        ICommand ReactivateKeyCommand { get; }

        /// <summary>
        /// Raised when the dialog is dismissed.
        /// </summary>
        event Action OnCancel;
    }
}
