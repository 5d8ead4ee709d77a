/*
 * Code-behind for a track list item: it renames a track's title inline and keeps its bound combo
 * boxes refreshed. Clicking the pencil, or a binding update on lblOpacity, enters an input state
 * that remembers the old title. Accepting stores the cleaned text (or the old title if the text
 * ends up empty) and saves the working project; cancelling restores the old title. The
 * _isInputState flag is shared by the click, key and double-click handlers. Combo boxes are
 * rebound by clearing and restoring their DataContext when their last item is picked or when the
 * view model raises a MustUpdate flag.
 */
using System.Windows.Input;
using System.Diagnostics;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.TrackViewModels;
using VideoConverter.Tools;
using VideoConverter.Tools.WorkingProject;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ConverterCommon.Models;
using System.Windows.Data;

namespace VideoConverter.Views {

	public partial class TrackListBoxItem : UserControl {
		private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

		public TrackListBoxItem () {
			InitializeComponent ();
		}

		/// <summary>
		/// Runs the edit button's command unless the double-click came from the delete, accept or
		/// cancel buttons, was already handled (btnDelete_MouseDoubleClick and
		/// lblTitle_PreviewMouseDoubleClick mark it), or the title is being edited.
		/// </summary>
		private void UserControl_MouseDoubleClick (object sender, MouseButtonEventArgs e) {
			// editor field: ignore mouse clicks when in Edit State
			if (sender != btnDelete && sender != acceptInput && sender != cancelInput && e.Handled == false && _isInputState == false) {
				// Edit
				btnEdit.Command.Execute (sender);
			}
		}

        /// <summary>
        /// Set by pencil_Click and cleared by acceptInput_Click and cancelInput_Click; it gates
        /// Return handling and the double-click edit.
        /// </summary>
        bool _isInputState = false;
        /// <summary>
        /// Captured when editing begins; restored on cancel, or on accept when the cleaned text is
        /// empty.
        /// </summary>
        string _oldTitle = "";

        private void lblTitle_KeyDown(object sender, KeyEventArgs e) {
            switch (e.Key) {
                // Escape cancels whether or not an edit is in progress.
                case Key.Escape :
                    cancelInput_Click(null, null);
                    // move focus away from button
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    break;

                case Key.Return:
                    if (_isInputState == true) {
                        acceptInput_Click(null, null);
                        // move focus away from button
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                        e.Handled = true; 
                    } else {
                        // Outside input state, Return is left unhandled so it keeps routing to
                        // other handlers.
                        e.Handled = false;
                    }
                    break;
            }
        }

        private void btnDelete_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            _logger.Debug("btnDelete_MouseDoubleClick");
            e.Handled = true;
        }

        /// <summary>
        /// While the title box is editable, swallowing the preview double-click stops it from
        /// reaching UserControl_MouseDoubleClick.
        /// </summary>
        private void lblTitle_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (lblTitle.IsEnabled == true) {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Undoes the editing margin set in pencil_Click, then commits through acceptInput_Click,
        /// which also saves the project on every focus loss.
        /// </summary>
        private void lblTitle_LostFocus(object sender, RoutedEventArgs e) {
            lblTitle.Margin = new Thickness(-1, -1, 0, 0);

            // Save title
            acceptInput_Click(null, null);
        }

        private void pencil_Click(object sender, RoutedEventArgs e) {
            // Does nothing when already editing; e is null when called from Label_SourceUpdated.
            if (_isInputState == false) {
                _oldTitle = lblTitle.Text;
                _isInputState = true;

                lblTitle.Focusable = true;
                lblTitle.IsEnabled = true;
                lblTitle.Margin = new Thickness(7, -1, 0, 0);

                // Focus comes first, then the whole text is selected so typing replaces it.
                lblTitle.Focus();
                lblTitle.SelectionStart = 0;
                lblTitle.SelectionLength = lblTitle.Text.Length;

                acceptInput.Visibility = Visibility.Visible;
                cancelInput.Visibility = Visibility.Visible;
                pencil.IsEnabled = false;            
            }
            if (e != null) {
                e.Handled = true;
            }
            
        }

        private void acceptInput_Click(object sender, RoutedEventArgs e) {
            string newTitle = lblTitle.Text;
            // Passed by ref, so the call may rewrite newTitle before it is checked.
            ConverterBase.ContainsUnwantedSymbols(ref newTitle);

            // For example, if the text is cleared to "", the title captured in _oldTitle is put
            // back.
            if (newTitle == "") {
                newTitle = _oldTitle;
            }
            // Text is assigned only when it changed, which avoids a needless Text update.
            if (newTitle != lblTitle.Text) {
                lblTitle.Text = newTitle;
            }

            _isInputState = false;
            lblTitle.Focusable = false;
            lblTitle.IsEnabled = false;

            acceptInput.Visibility = Visibility.Hidden;
            cancelInput.Visibility = Visibility.Hidden;
            pencil.IsEnabled = true;

            // Saves after every accept, including one reached from LostFocus or a button gaining
            // focus.
            WorkingProject.SaveProject(null);
        }

        /// <summary>
        /// Unlike accept, this leaves the margin and the project unchanged.
        /// </summary>
        private void cancelInput_Click(object sender, RoutedEventArgs e) {
            _isInputState = false;
            lblTitle.Text = _oldTitle;
            lblTitle.Focusable = false;
            lblTitle.IsEnabled = false;

            acceptInput.Visibility = Visibility.Hidden;
            cancelInput.Visibility = Visibility.Hidden;
            pencil.IsEnabled = true;
        }

        /// <summary>
        /// Focus on either button commits the typed title.
        /// </summary>
        private void acceptInput_GotFocus(object sender, RoutedEventArgs e) {
            acceptInput_Click(null, null);
        }

        private void cancelInput_GotFocus(object sender, RoutedEventArgs e) {
            // Calls accept, not cancel, so focus landing on the cancel button keeps the typed
            // text.
            acceptInput_Click(null, null);
        }

        public void PlayShine() {
            // FindResource throws if no "Shine" resource is found.
            Storyboard story = (Storyboard)FindResource ("Shine");
            BeginStoryboard(story);
        }

        void Label_SourceUpdated(object sender, DataTransferEventArgs e) {
            // Attached to lblOpacity.TargetUpdated, so a value pushed into lblOpacity opens the
            // title for editing.
            pencil_Click(null, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            lblOpacity.TargetUpdated += Label_SourceUpdated;

            // DataContext is checked only here, so the video-property handler is attached only if
            // a SlideShowTrackViewModel is present at load.
            if (DataContext != null && DataContext is SlideShowTrackViewModel) {
                lblVideoProp.TargetUpdated += lblVideoProp_SourceUpdated;
            }
        }

        private void lblTitle_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // No context menu while the title is read-only; ClearValue brings back the menu from
            // XAML or style when editable.
            if (lblTitle.IsEnabled == false) {
                lblTitle.ContextMenu = null;
            } else {
                lblTitle.ClearValue(ContextMenuProperty);
            }
        }

        private void lblVideoProp_SourceUpdated(object sender, DataTransferEventArgs e) {
            // No shine while an audio rebind is still pending.
            if (DataContext != null && DataContext is SlideShowTrackViewModel && (DataContext as SlideShowTrackViewModel).MustUpdateAudioDataContext == false) {
                PlayShine();
            }
        }

        private void cmbSubtitles_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0 && cmbSubtitles.Items.Count > 0) {
                // Example: with three items, selecting Items[2] nulls and restores DataContext,
                // forcing the combo box's bindings to reevaluate.
                if (e.AddedItems[0] == cmbSubtitles.Items[cmbSubtitles.Items.Count - 1]) {
                    var context = cmbSubtitles.DataContext;
                    cmbSubtitles.DataContext = null;
                    cmbSubtitles.DataContext = context;
                }
            }
        }

        private void cmbAudioProps_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0 && cmbAudioProps.Items.Count > 0) {
                if (e.AddedItems[0] == cmbAudioProps.Items[cmbAudioProps.Items.Count - 1]) {
                    var context = cmbAudioProps.DataContext;
                    cmbAudioProps.DataContext = null;
                    cmbAudioProps.DataContext = context;
                }
            }
        }

        private void cmbAudioProps_TargetUpdated(object sender, DataTransferEventArgs e) {
            if (DataContext is SlideShowTrackViewModel) {
                // The flag is reset before rebinding so that a TargetUpdated raised again does not
                // repeat the reset.
                if ((DataContext as SlideShowTrackViewModel).MustUpdateAudioDataContext == true) {
                    (DataContext as SlideShowTrackViewModel).MustUpdateAudioDataContext = false;
                    var context = cmbAudioProps.DataContext;
                    cmbAudioProps.DataContext = null;
                    cmbAudioProps.DataContext = context;
                }
            } else if (DataContext is VideoTrackViewModel && (DataContext as VideoTrackViewModel).MustUpdateAudioDataContext == true) {
                (DataContext as VideoTrackViewModel).MustUpdateAudioDataContext = false;
                var context = cmbAudioProps.DataContext;
                cmbAudioProps.DataContext = null;
                cmbAudioProps.DataContext = context;
            }
        }

        private void cmbSubtitles_TargetUpdated(object sender, DataTransferEventArgs e) {
            // Only a VideoTrackViewModel carries a subtitle rebind flag here.
            if (DataContext is VideoTrackViewModel && (DataContext as VideoTrackViewModel).MustUpdateSubtitlesDataContext == true) {
                (DataContext as VideoTrackViewModel).MustUpdateSubtitlesDataContext = false;
                var context = cmbSubtitles.DataContext;
                cmbSubtitles.DataContext = null;
                cmbSubtitles.DataContext = context;
            }
        }

    }

}
