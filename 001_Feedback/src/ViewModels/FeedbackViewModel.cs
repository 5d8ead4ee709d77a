/*
 * Drives the feedback popup. Rate is the central state: setting it shows the comment box for any
 * rating above 0 and swaps in the matching hint. Send is enabled only once a rating exists.
 * Sending forwards the rating and comment to the model and closes the window. Closing without
 * sending closes the window and then reports the close. The view's Loaded handler triggers the
 * load command, which counts the popup as shown.
 */
using System.Windows.Input;
using Common.Commands;
using Common.Services;
using Common.ViewModels;
using Feedback.Models;

namespace Feedback.ViewModels
{
    public class FeedbackViewModel : ViewModelBase
    {
        private readonly IFeedbackModel _feedbackModel;
        private readonly INavigator _navigator;
        private readonly CommentHintProvider _commentHintProvider;

        private DelegateCommand _closeCommand;
        private DelegateCommand _sendFeedbackCommand;
        private DelegateCommand _windowLoadedCommand;
        private bool _isCommentTextBoxVisible;
        private int _rate;
        private string _commentHint;

        public FeedbackViewModel(IFeedbackModel feedbackModel, INavigator navigator, CommentHintProvider commentHintProvider)
        {
            _feedbackModel = feedbackModel;
            _navigator = navigator;
            _commentHintProvider = commentHintProvider;
            // _rate is still 0 here, so the hint starts as the empty string and the comment box
            // starts hidden.
            CommentHint = _commentHintProvider.GetHintForRate(_rate);
        }

        public int Rate
        {
            get { return _rate; }
            // Raises no change notification for Rate itself. Bindings see the change only through
            // IsCommentTextBoxVisible and CommentHint. A value above 5 or below 0 throws from
            // GetHintForRate after visibility has already been updated.
            set
            {
                _rate = value;
                IsCommentTextBoxVisible = _rate > 0;
                CommentHint = _commentHintProvider.GetHintForRate(value);
            }
        }

        public string CommentText { get; set; }

        public string CommentHint
        {
            get { return _commentHint; }
            set
            {
                _commentHint = value;
                OnPropertyChanged(nameof(CommentHint));
            }
        }

        public bool IsCommentTextBoxVisible
        {
            get { return _isCommentTextBoxVisible; }
            set
            {
                // Skips the notification when the value is unchanged, for example when moving from
                // rating 3 to 4.
                if (_isCommentTextBoxVisible == value) return;
                _isCommentTextBoxVisible = value;
                OnPropertyChanged(nameof(IsCommentTextBoxVisible));
            }
        }

        /// <summary>
        /// Fixed comment length limit exposed for binding.
        /// </summary>
        public int MaxLength => 255;

        /// <summary>
        /// Each command is created on first access and cached, so the view always binds to the same
        /// instance.
        /// </summary>
        public ICommand SendFeedbackCommand => _sendFeedbackCommand = _sendFeedbackCommand ?? new DelegateCommand(SendFeedback, () => Rate > 0);

        public ICommand WindowLoadedCommand => _windowLoadedCommand = _windowLoadedCommand ?? new DelegateCommand(WindowLoaded);

        public ICommand CloseCommand => _closeCommand = _closeCommand ?? new DelegateCommand(CloseWindow);

        private void SendFeedback()
        {
            // An untouched comment box leaves CommentText null, and it is sent as an empty string
            // instead.
            _feedbackModel.SendFeedback(Rate, CommentText ?? string.Empty);
            // Closing after a send raises no popup-closed event. Only CloseCommand reports a
            // close.
            _navigator.Close(this);
        }

        private void WindowLoaded()
        {
            _feedbackModel.OnPopupShown();
        }

        private void CloseWindow()
        {
            _navigator.Close(this);
            _feedbackModel.OnPopupClose();
        }
    }
}
