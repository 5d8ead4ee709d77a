/*
 * Builds and shows a modal message box and returns which button closed it. A constructor fills the
 * bound properties in a fixed order. SetButton sets button visibility, close permission and the
 * close-path flags, and SetDefaultResalt then picks the default button from those visibilities.
 * SetIcon and SetCaption choose the image and title from the icon kind, and SetCheckBox shows or
 * collapses the optional check box. A ShowDravotoDialog overload creates a DravotoDialogView,
 * binds it to the instance, moves to a dispatcher thread when needed and blocks in ShowDialog. The
 * button commands or the Closing handler write the shared result field, which the static Show
 * helpers return once the window has closed.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Common;
using Common.Commands;
using Common.DravotoDialogs;
using Common.ViewModels;
using Dravoto.CustomControls;

namespace Common
{
    /// <summary>
    /// View model for a modal message box. Each instance drives one DravotoDialogView, which binds
    /// to the properties below. The constructors fill in button visibility, default and cancel
    /// flags, the icon and the caption. One of the ShowDravotoDialog overloads then opens the
    /// window and returns the stored result.
    /// </summary>
    public class DravotoDialog : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Title chosen by SetCaption from the icon kind. Every constructor either passes an empty
        /// string to SetCaption or sets this to empty directly, so it ends up as the icon's title
        /// resource or empty.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// Holds the caller's caption argument. Constructors that take no caption set it to an
        /// empty string.
        /// </summary>
        public string CaptionText { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// SetCheckBox collapses this when no box is requested. The parameterless constructor then
        /// overrides it with Hidden.
        /// </summary>
        public Visibility ChkApplyVisibility { get; set; }
        public string ChkApplyContent { get; set; }
        /// <summary>
        /// Starts false whenever the box is shown. The Show helpers with an out flag read it after
        /// ShowDialog returns, so the out value is whatever this holds once the window has closed.
        /// </summary>
        public bool ChkApplyChecked { get; set; }

        /// <summary>
        /// Set by SetButton and read by SetDefaultResalt. Visibility's default value is Visible, so
        /// a button kind that no case in SetButton handles leaves all four buttons visible.
        /// </summary>
        public Visibility OkVisible { get; set; }
        public Visibility CancelVisible { get; set; }
        public Visibility YesVisible { get; set; }
        public Visibility NoVisible { get; set; }
        public Visibility ImgVisible { get; set; }

        /// <summary>
        /// SetDefaultResalt sets at most one of these. For DravotoDialogResult.None all four stay
        /// false.
        /// </summary>
        public bool OkDefault { get; set; }
        public bool CancelDefault { get; set; }
        public bool YesDefault { get; set; }
        public bool NoDefault { get; set; }

        /// <summary>
        /// Dialog_Closing reads these in the order Ok, Yes, No, Cancel to pick the result when the
        /// window closes by a path other than the buttons. Flags that SetButton doesn't assign stay
        /// at their default of false.
        /// </summary>
        public bool OkCancel { get; set; }
        public bool CancelCancel { get; set; }
        public bool YesCancel { get; set; }
        public bool NoCancel { get; set; }

        /// <summary>
        /// Null when the icon kind is None or unhandled, and ImgVisible is collapsed in that case.
        /// </summary>
        public BitmapImage IconSource { get; set; }

        /// <summary>
        /// Starts as the shared Default provider. One Show helper replaces it through an object
        /// initializer before the dialog is shown.
        /// </summary>
        public DravotoDialogButtonTextProvider ButtonTexts { get; set; } = DravotoDialogButtonTextProvider.Default;

        /// <summary>
        /// Left margin of the Cancel button. It is 0 only for the Cancel-only layout and 8 for
        /// every other handled layout.
        /// </summary>
        public Thickness CancelMargin { get; set; }

        /// <summary>
        /// Written by the button commands, SetDialogResult or Dialog_Closing, and returned by every
        /// Show path after the window closes. Until one of them runs it holds the enum's default
        /// value.
        /// </summary>
        private DravotoDialogResult result { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created lazily on the first read of its property and reused afterwards,
        /// so every binding to it gets the same instance.
        /// </summary>
        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;
        private DelegateCommand yesCommand;
        private DelegateCommand noCommand;
        /// <summary>
        /// The view created by the latest ShowDravotoDialog call. The commands and SetDialogResult
        /// close this window, so a Show call must have run before any of them.
        /// </summary>
        private DravotoDialogView viewDialog;
        /// <summary>
        /// Set by SetButton. When false, Dialog_Closing cancels any close not started by a command,
        /// and the first two ShowDravotoDialog overloads pass it to HasCloseButton.
        /// </summary>
        private bool _canClose = true;

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(OK);
                }
                return okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(CANCEL);
                }
                return cancelCommand;
            }
        }

        public ICommand YesCommand
        {
            get
            {
                if (yesCommand == null)
                {
                    yesCommand = new DelegateCommand(YES);
                }
                return yesCommand;
            }
        }

        public ICommand NoCommand
        {
            get
            {
                if (noCommand == null)
                {
                    noCommand = new DelegateCommand(NO);
                }
                return noCommand;
            }
        }

        #endregion

        /// <summary>
        /// Builds a plain OK dialog with empty text. Unlike the other constructors it leaves the
        /// check box Hidden, which in WPF keeps its layout space, rather than Collapsed.
        /// </summary>
        private DravotoDialog()
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = "";
            Text = "";
            SetCheckBox(false);
            ChkApplyVisibility = Visibility.Hidden;
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string text)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = "";
            Text = text;
            SetCheckBox(false);
            // In every constructor SetButton runs before SetDefaultResalt, because the default
            // choice reads the visibilities that SetButton sets. Here OK is visible and the
            // default is OK, so OkDefault becomes true.
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string caption, string text)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = caption;
            Text = text;
            SetCheckBox(false);
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        /// <summary>
        /// The check box is applied last. SetCheckBox only touches the check-box properties, so its
        /// place in the sequence doesn't change the outcome.
        /// </summary>
        public DravotoDialog(string caption, string text, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = caption;
            Text = text;
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
            SetCheckBox(addCheckBox, textCheckBox);
        }

        /// <summary>
        /// The owner window is not stored here. It is applied only when the matching Show overload
        /// passes it to ShowDravotoDialog(Window).
        /// </summary>
        public DravotoDialog(Window owner, string text)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = "";
            Text = text;
            SetCheckBox(false);
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        /// <summary>
        /// The icon stays Information whatever buttons are chosen, and the default result is OK.
        /// For a YesNo layout OK is collapsed, so SetDefaultResalt falls back to making Yes the
        /// default.
        /// </summary>
        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = caption;
            Text = text;
            SetCheckBox(false);
            SetButton(dialogButton);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
            SetCheckBox(addCheckBox, textCheckBox);
        }

        public DravotoDialog(Window owner, string caption, string text)
        {
            SetCaption("", DravotoDialogIcon.Information);
            CaptionText = caption;
            Text = text;
            SetCheckBox(false);
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string caption, string text, DravotoDialogIcon dialogIcon)
        {
            // The icon kind drives both the title resource and the image.
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetCheckBox(false);
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string caption, string text, DravotoDialogIcon dialogIcon, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(DravotoDialogButton.OK);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(DravotoDialogResult.OK);
            SetCheckBox(addCheckBox, textCheckBox);
        }

        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetCheckBox(false);
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetCheckBox(addCheckBox, textCheckBox);
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(DravotoDialogResult.OK);
        }

        public DravotoDialog(Window owner, string caption, string text, DravotoDialogButton dialogButton)
        {
            // Caption is set to empty directly instead of through SetCaption, so this dialog gets
            // no title derived from the icon.
            Caption = "";
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(DravotoDialogIcon.Information);
            SetDefaultResalt(DravotoDialogResult.OK);
            SetCheckBox(false);
        }

        /// <summary>
        /// Here the caller picks the default. For example, YesNoCancel with default Cancel makes
        /// Cancel the default button, while YesNo with default Cancel has no visible Cancel and
        /// falls back to No.
        /// </summary>
        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(defaultResult);
            SetCheckBox(false);
        }

        public DravotoDialog(string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(defaultResult);
            SetCheckBox(addCheckBox, textCheckBox);
        }

        public DravotoDialog(Window owner, string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(DravotoDialogResult.OK);
            SetCheckBox(false);
        }

        public DravotoDialog(Window owner, string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(defaultResult);
            SetCheckBox(false);
        }

        public DravotoDialog(Window owner, string caption, string text, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult, bool addCheckBox, string textCheckBox)
        {
            SetCaption("", dialogIcon);
            CaptionText = caption;
            Text = text;
            SetButton(dialogButton);
            IconSource = SetIcon(dialogIcon);
            SetDefaultResalt(defaultResult);
            SetCheckBox(addCheckBox, textCheckBox);
        }

        /// <summary>
        /// Forwards to the two-argument form with an empty label. The two branches differ only in
        /// the visibility they request.
        /// </summary>
        private void SetCheckBox(bool addCheckBox)
        {
            if (addCheckBox)
            {
                SetCheckBox(true, "");
            }
            else
            {
                SetCheckBox(false, "");
            }
        }

        /// <summary>
        /// Showing the box also sets its label and resets it to unchecked. Hiding it only collapses
        /// it and leaves the label and checked state as they were.
        /// </summary>
        private void SetCheckBox(bool addCheckBox, string textCheckBox)
        {
            if (addCheckBox)
            {
                ChkApplyContent = textCheckBox;
                ChkApplyVisibility = Visibility.Visible;
                ChkApplyChecked = false;
            }
            else
            {
                ChkApplyVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// When caption is empty, a title resource is picked per icon kind; otherwise caption is
        /// used as given. A null caption returns without touching Caption, so Caption keeps its
        /// prior value.
        /// </summary>
        private void SetCaption(string caption, DravotoDialogIcon icon)
        {
            if (caption == null)
            {
                caption = "";
                return;
            }
            if (caption.Equals(""))
            {
                switch (icon)
                {
                    case DravotoDialogIcon.Information:

                        Caption = QuavaLia.AboutTitleInformation;
                        return;

                    // None, and any icon kind not listed here, give an empty title.
                    case DravotoDialogIcon.None:

                        Caption = "";
                        return;

                    case DravotoDialogIcon.Question:
                        Caption = QuavaLia.AboutTitleConfirmation;
                        return;

                    case DravotoDialogIcon.Success:
                        Caption = QuavaLia.AboutTitleSuccess;
                        return;

                    case DravotoDialogIcon.Warning:
                        Caption = QuavaLia.AboutTitleWarning;
                        return;

                    default:
                        Caption = "";
                        return;
                }
            }
            else
            {
                Caption = caption;
            }
        }

        /// <summary>
        /// Lets code outside the view close the dialog with a chosen result. Like the button
        /// commands, it detaches Dialog_Closing first, so the handler can neither overwrite this
        /// result nor cancel the close when _canClose is false.
        /// </summary>
        public void SetDialogResult(DravotoDialogResult dialogResult)
        {
            result = dialogResult;
            viewDialog.Closing -= Dialog_Closing;
            viewDialog.AnimatedClose();
        }

        /// <summary>
        /// Runs for closes not started through a command or SetDialogResult, such as the title-bar
        /// close button. The first set flag among OkCancel, YesCancel, NoCancel and CancelCancel
        /// picks the result; with none set, result is left unchanged. In an OkCancel layout only
        /// CancelCancel is true, so closing gives Cancel, and in the OK layout OkCancel is true, so
        /// closing gives OK.
        /// </summary>
        void Dialog_Closing(object sender, CancelEventArgs e)
        {
            if (OkCancel)
            {
                result = DravotoDialogResult.OK;
            }
            else
            {
                if (YesCancel)
                {
                    result = DravotoDialogResult.Yes;
                }
                else
                {
                    if (NoCancel)
                    {
                        result = DravotoDialogResult.No;
                    }
                    else
                    {
                        if (CancelCancel)
                        {
                            result = DravotoDialogResult.Cancel;
                        }
                    }
                }
            }
            // For YesNo, _canClose is false, so the close is refused and only Yes or No can end
            // the dialog.
            e.Cancel = !_canClose;
        }

        /// <summary>
        /// Sets which buttons show, which close-path flag Dialog_Closing uses and whether closing
        /// without a button is allowed. A value that matches no case changes nothing, so all of
        /// these keep their defaults.
        /// </summary>
        private void SetButton(DravotoDialogButton dialogButton)
        {
            switch (dialogButton)
            {
                case DravotoDialogButton.OK:
                    OkVisible = Visibility.Visible;
                    NoVisible = Visibility.Collapsed;
                    YesVisible = Visibility.Collapsed;
                    CancelVisible = Visibility.Collapsed;

                    OkCancel = true;
                    CancelCancel = false;
                    _canClose = true;

                    CancelMargin = new Thickness(8, 0, 0, 0);
                    break;

                case DravotoDialogButton.OkCancel:
                    OkVisible = Visibility.Visible;
                    NoVisible = Visibility.Collapsed;
                    YesVisible = Visibility.Collapsed;
                    CancelVisible = Visibility.Visible;
                    CancelCancel = true;
                    _canClose = true;
                    CancelMargin = new Thickness(8, 0, 0, 0);
                    break;

                // No close flag is set and closing is refused, so the user must answer Yes or No.
                case DravotoDialogButton.YesNo:
                    OkVisible = Visibility.Collapsed;
                    NoVisible = Visibility.Visible;
                    YesVisible = Visibility.Visible;
                    CancelVisible = Visibility.Collapsed;

                    _canClose = false;

                    CancelMargin = new Thickness(8, 0, 0, 0);
                    break;

                // Closing without a button is allowed and maps to Cancel through CancelCancel.
                case DravotoDialogButton.YesNoCancel:
                    OkVisible = Visibility.Collapsed;
                    NoVisible = Visibility.Visible;
                    YesVisible = Visibility.Visible;
                    CancelVisible = Visibility.Visible;
                    CancelCancel = true;
                    _canClose = true;
                    CancelMargin = new Thickness(8, 0, 0, 0);
                    break;

                // With Cancel alone visible it gets no left margin. OkCancel is cleared so that
                // Dialog_Closing reaches CancelCancel.
                case DravotoDialogButton.Cancel:
                    OkVisible = Visibility.Collapsed;
                    NoVisible = Visibility.Collapsed;
                    YesVisible = Visibility.Collapsed;
                    CancelVisible = Visibility.Visible;
                    CancelCancel = true;
                    OkCancel = false;
                    _canClose = true;
                    CancelMargin = new Thickness(0, 0, 0, 0);
                    break;
            }
        }

        /// <summary>
        /// Builds the image between BeginInit and EndInit, so UriSource is applied once when
        /// initialization ends. Each URI is a relative pack path into the QuavaLia assembly's
        /// resources. The method also sets ImgVisible to match whether an image is returned.
        /// </summary>
        private BitmapImage SetIcon(DravotoDialogIcon dialogIcon)
        {
            BitmapImage icon = new BitmapImage();
            icon.BeginInit();
            switch (dialogIcon)
            {
                case DravotoDialogIcon.Information:

                    icon.UriSource = new Uri("/QuavaLia;component/DravotoDialogs/Icon/information.png", UriKind.RelativeOrAbsolute);
                    ImgVisible = Visibility.Visible;

                    break;

                case DravotoDialogIcon.None:
                    // No image is loaded and the image is collapsed, so nothing is shown for it.
                    ImgVisible = Visibility.Collapsed;
                    return null;

                case DravotoDialogIcon.Question:
                    icon.UriSource = new Uri("/QuavaLia;component/DravotoDialogs/Icon/confirm.png", UriKind.RelativeOrAbsolute);
                    ImgVisible = Visibility.Visible;

                    break;

                case DravotoDialogIcon.Warning:
                    icon.UriSource = new Uri("/QuavaLia;component/DravotoDialogs/Icon/warning.png", UriKind.RelativeOrAbsolute);
                    ImgVisible = Visibility.Visible;

                    break;

                case DravotoDialogIcon.Success:

                    icon.UriSource = new Uri("/QuavaLia;component/DravotoDialogs/Icon/success.png", UriKind.RelativeOrAbsolute);
                    ImgVisible = Visibility.Visible;

                    break;

                // Unhandled kinds behave like None: no image and a collapsed image area.
                default:
                    ImgVisible = Visibility.Collapsed;
                    return null;
            }
            icon.EndInit();
            return icon;
        }

        /// <summary>
        /// Marks one visible button as the default for the requested result and falls back when
        /// that button is hidden. OK and Yes fall back to each other and then to Cancel; Cancel and
        /// No fall back to each other and then to OK. For example, a Cancel-only layout asked for
        /// OK has neither OK nor Yes visible, so Cancel becomes the default.
        /// </summary>
        private void SetDefaultResalt(DravotoDialogResult dialogResoult)
        {
            switch (dialogResoult)
            {
                case DravotoDialogResult.OK:
                    if (OkVisible == Visibility.Visible)
                    {
                        OkDefault = true;
                        break;
                    }
                    if (YesVisible == Visibility.Visible)
                    {
                        YesDefault = true;
                        break;
                    }
                    CancelDefault = true;
                    break;

                case DravotoDialogResult.Cancel:

                    if (CancelVisible == Visibility.Visible)
                    {
                        CancelDefault = true;
                        break;
                    }
                    if (NoVisible == Visibility.Visible)
                    {
                        NoDefault = true;
                        break;
                    }
                    OkDefault = true;
                    break;

                case DravotoDialogResult.No:

                    if (NoVisible == Visibility.Visible)
                    {
                        NoDefault = true;
                        break;
                    }
                    if (CancelVisible == Visibility.Visible)
                    {
                        CancelDefault = true;
                        break;
                    }
                    OkDefault = true;
                    break;

                case DravotoDialogResult.Yes:

                    if (YesVisible == Visibility.Visible)
                    {
                        YesDefault = true;
                        break;
                    }
                    if (OkVisible == Visibility.Visible)
                    {
                        OkDefault = true;
                        break;
                    }
                    CancelDefault = true;
                    break;

                // None leaves every default flag false.
                case DravotoDialogResult.None:
                    break;

                // Any other value makes OK the default, even when OK is collapsed.
                default:
                    OkDefault = true;
                    break;
            }
        }

        /// <summary>
        /// A named delegate type lets the parameterless ShowDravotoDialog be passed to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate DravotoDialogResult DravotoDialogResultCallback();

        /// <summary>
        /// Show Dialog
        /// </summary>
        public DravotoDialogResult ShowDravotoDialog()
        {
            // Off the UI thread, the same method is run synchronously on the application
            // dispatcher. Invoke returns only after the dialog has closed there, so result already
            // holds the answer.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                DravotoDialogResultCallback _delegate = ShowDravotoDialog;
                Application.Current.Dispatcher.Invoke(_delegate);
                return result;
            }
            viewDialog = new DravotoDialogView();
            bool currentBrowserFound = false;

            // WPF adds a window to Application.Windows as soon as it is constructed on the UI
            // thread, so the new view is already counted. A count of one means it is the only
            // window and no owner is searched for.
            if (Application.Current.Windows.Count > 1)
            {
                // Prefers the first active window, and otherwise takes the second-to-last entry,
                // because the last entry is the new dialog itself. Either branch replaces the main
                // window chosen here. Example: with a main window and one child open and none
                // active, the count is 3 and index 1, the child, becomes the owner.
                Window owner = Application.Current.MainWindow;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        owner = window;
                        currentBrowserFound = true;
                        break;
                    }
                }
                if (!currentBrowserFound)
                {
                    owner = Application.Current.Windows[Application.Current.Windows.Count - 2];
                }
                // An owner that isn't loaded is not used, and the dialog then opens with no owner
                // and its default startup location.
                if (owner.IsLoaded)
                {
                    viewDialog.Owner = owner;
                    viewDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }
            // Binding, the Closing handler and the close-button setting are applied before
            // ShowDialog. ShowDialog blocks until the window closes, and result is read after
            // that.
            viewDialog.DataContext = this;
            viewDialog.Closing += Dialog_Closing;
            viewDialog.ShowInTaskbar = false;
            viewDialog.HasCloseButton = _canClose;
            viewDialog.ShowDialog();
            return result;
        }

        /// <summary>
        /// Show Dialog
        /// </summary>
        public DravotoDialogResult ShowDravotoDialog(Window _owner)
        {
            // Uses the same marshalling as the parameterless overload, with the owner passed as
            // the Invoke argument.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Func<Window, DravotoDialogResult> _delegate = ShowDravotoDialog;
                Application.Current.Dispatcher.Invoke(_delegate, _owner);
                return result;
            }
            viewDialog = new DravotoDialogView();
            viewDialog.DataContext = this;
            viewDialog.Closing += Dialog_Closing;
            viewDialog.ShowInTaskbar = false;
            // The owner is used as given, without the IsLoaded check made by the parameterless
            // overload.
            viewDialog.Owner = _owner;
            viewDialog.HasCloseButton = _canClose;
            viewDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            viewDialog.ShowDialog();
            return result;
        }

        /// <summary>
        /// Show Dialog
        /// </summary>
        public DravotoDialogResult ShowDravotoDialog(Dispatcher dispatcher)
        {
            // Invoke on the given dispatcher (or the current thread's own one when none is given)
            // blocks until the delegate has run. The dialog is therefore shown on that dispatcher's
            // thread, and result is set when Invoke returns. No owner or close-button setting is
            // applied here.
            (dispatcher ?? Dispatcher.CurrentDispatcher).Invoke(DispatcherPriority.Normal, new ThreadStart(() => {
                // viewDialog is assigned on the dispatcher thread before ShowDialog, so commands
                // raised from the view close this window.
                viewDialog = new DravotoDialogView();
                viewDialog.DataContext = this;
                viewDialog.Closing += Dialog_Closing;
                viewDialog.ShowInTaskbar = false;
                viewDialog.ShowDialog();
            }));
            return result;
        }

        /// <summary>
        /// Each command stores its result and detaches Dialog_Closing, so the handler can't replace
        /// the result or block the close. It then starts the view's animated close.
        /// </summary>
        private void OK()
        {
            result = DravotoDialogResult.OK;
            viewDialog.Closing -= Dialog_Closing;
            viewDialog.AnimatedClose();
        }

        private void CANCEL()
        {
            result = DravotoDialogResult.Cancel;
            viewDialog.Closing -= Dialog_Closing;
            viewDialog.AnimatedClose();
        }

        private void YES()
        {
            result = DravotoDialogResult.Yes;
            viewDialog.Closing -= Dialog_Closing;
            viewDialog.AnimatedClose();
        }

        private void NO()
        {
            result = DravotoDialogResult.No;
            viewDialog.Closing -= Dialog_Closing;
            viewDialog.AnimatedClose();
        }

        #region Penale

        /// <summary>
        /// Each Show helper builds a dialog, shows it modally and returns the stored result. The
        /// return value of ShowDravotoDialog is ignored because it is the same field.
        /// </summary>
        public static DravotoDialogResult Show(string dialogText)
        {
            // The text-only constructor gives an OK button, the Information icon and title, and OK
            // as the default.
            DravotoDialog dlg = new DravotoDialog(dialogText);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog();
            // Read after the window has closed. It is false if the box was never shown and nothing
            // else set it.
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }

        /// <summary>
        /// Overloads that take an owner call ShowDravotoDialog(Window). That overload skips the
        /// automatic owner search and always centers on the given window.
        /// </summary>
        public static DravotoDialogResult Show(Window owner, string dialogText)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogText);
            dlg.ShowDravotoDialog(owner);
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog();
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }

        public static DravotoDialogResult Show(Window owner, string dialogCaptionText, string dialogText)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogCaptionText, dialogText);
            dlg.ShowDravotoDialog(owner);
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, dialogIcon);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, dialogIcon, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog();
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }

        public static DravotoDialogResult Show(Window owner, string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogCaptionText, dialogText, dialogButton);
            dlg.ShowDravotoDialog(owner);
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, dialogIcon, defaultResult);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, dialogIcon, defaultResult, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog();
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }

        public static DravotoDialogResult Show(Window owner, string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogCaptionText, dialogText, dialogButton, dialogIcon);
            dlg.ShowDravotoDialog(owner);
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogIcon dialogIcon)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogIcon);
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogIcon dialogIcon, DravotoDialogButtonTextProvider buttonTexts)
        {
            // The initializer sets ButtonTexts after the constructor runs and before the dialog
            // opens, replacing the Default provider for this dialog only.
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogIcon) { ButtonTexts = buttonTexts };
            dlg.ShowDravotoDialog();
            return dlg.result;
        }

        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogIcon dialogIcon, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogIcon, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog();
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }

        public static DravotoDialogResult Show(Window owner, string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogCaptionText, dialogText, dialogButton, dialogIcon, defaultResult);
            dlg.ShowDravotoDialog(owner);
            return dlg.result;
        }

        public static DravotoDialogResult Show(Window owner, string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, DravotoDialogResult defaultResult, bool addCheckBox, string textCheckBox, out bool outCheckBox)
        {
            DravotoDialog dlg = new DravotoDialog(owner, dialogCaptionText, dialogText, dialogButton, dialogIcon, defaultResult, addCheckBox, textCheckBox);
            dlg.ShowDravotoDialog(owner);
            outCheckBox = dlg.ChkApplyChecked;
            return dlg.result;
        }


        /// <summary>
        /// This is the only helper that goes through the Dispatcher overload, so the dialog runs on
        /// the given dispatcher.
        /// </summary>
        public static DravotoDialogResult Show(string dialogCaptionText, string dialogText, DravotoDialogButton dialogButton, DravotoDialogIcon dialogIcon, Dispatcher dispatcher)
        {
            // Built with default OK and no check box. This path doesn't pass _canClose to the
            // view, so for a YesNo layout only Dialog_Closing refuses closes that aren't started
            // by a button.
            DravotoDialog dlg = new DravotoDialog(dialogCaptionText, dialogText, dialogButton, dialogIcon);
            dlg.ShowDravotoDialog(dispatcher);
            return dlg.result;
        }

        #endregion
    }
}
