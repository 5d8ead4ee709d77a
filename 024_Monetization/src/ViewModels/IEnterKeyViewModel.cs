using System.Windows.Input;
using Common.ViewModels;
using Common.Tools;
using System;

namespace Monetization.ViewModels
{
    /// <summary>
    /// Represents the 'Enter key' dialog view model.
    /// </summary>
    public interface IEnterKeyViewModel : IViewModelWithVisibility, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the licence key entered by an user.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the text with instructions for user.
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
        /// Command to key accept action. Takes as a parameter a key from KeyTextBox.
        /// </summary>
        ICommand EnterKeyCommand { get; }

        /// <summary>
        /// Command to key reactivate action.
        /// </summary>
        ICommand ReactivateKeyCommand { get; }

        /// <summary>
        /// Command to free key retrieval
        /// </summary>
        ICommand GetFreeKeyCommand { get; }

        /// <summary>
        /// Command for open a link for getting a key
        /// </summary>
        ICommand GetKeyCommand { get; }

        /// <summary>
        /// Gets or sets whether is key accepting from text box allowed.
        /// </summary>
        bool AllowPressKey { get; set; }

        /// <summary>
        /// Raised with the key when the user accepts it.
        /// </summary>
        event Action<string> OnAcceptButtonClicked;

        /// <summary>
        /// Raised when the enter key button is pressed.
        /// </summary>
        event EventHandler OnEnterKeyButtonClicked;

        /// <summary>
        /// Raised when the get key link is clicked.
        /// </summary>
        event EventHandler OnGetKeyLinkClicked;

        /// <summary>
        /// Raised when reactivation is requested.
        /// </summary>
        event EventHandler OnReactivateKeyClicked;

        /// <summary>
        /// Raised when a free key is requested.
        /// </summary>
        event EventHandler OnGetFreeKeyClicked;
    }
}
