/*
 * A window that sends a log file, with an optional email address, as a report. OK starts a worker
 * thread that uploads through ReportUpload, then shows a modal waiting dialog that blocks the UI
 * thread. The worker closes that dialog through the dispatcher when it finishes, and the cancel
 * handler closes it after stopping the worker. The shared _isCancelled flag then decides whether
 * the main window closes. The hyperlink opens the log in Explorer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Dravoto.CustomControls;
using System.Windows.Threading;
using System.Threading;
using System.Security.Cryptography;
using Common;
using System.Windows.Input;
using Dravoto.Themes;

namespace ProblemHandler.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : NonRectWindow
	{
		#region Constructors

        public MainView(string logPath)
		{
			this.InitializeComponent();
            this.Style = (Style)TryFindResource("MyWindowStyle");
			_logPath = logPath;
		}

		#endregion // Constructors

        #region Helpers

        /// <summary>
        /// Quotes the path so that spaces in it survive as one argument. If Explorer cannot be
        /// started, a Win32Exception, it falls back to an open-with dialog. Any other failure shows
        /// an error message.
        /// </summary>
        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(_logPath))
            {
                ProcessStartInfo s = null;
                try
                {
                    s = new ProcessStartInfo("Explorer");
                    s.UseShellExecute = false;
                    s.Arguments = "\"" + _logPath + "\"";
                    System.Diagnostics.Process.Start(s);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    OpenAsDialog.ShowDialog(_logPath);
                }
                catch (Exception)
                {
                    DravotoDialog.Show(QuavaLia.MsgTitleOpeningError, QuavaLia.MsgTextOpeningError);
                }
                finally
                {
                    if (s != null)
                        s = null;
                }
            }
            else
            {
                DravotoDialog.Show(QuavaLia.MsgTitleNoFile, QuavaLia.MsgTextNoFile);
            }
        }

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Reset on each attempt, so that an earlier cancel or connection error doesn't
				// keep the window open after a later success.
				_isCancelled = false;

				// Read here on the UI thread, because the worker must not touch the text box.
				_email = tbEmail.Text;
				_thread = new Thread(new ThreadStart(Process));
				_thread.SetApartmentState(ApartmentState.MTA);
				// Copies the UI culture so that localized messages built by the worker match the
				// window.
				_thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				_thread.Start();

				_analogWaiting = new AnalogWaitingInstance();
				ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
				_analogWaiting.InitializeStyle();
				// Drops the label's last character and appends three dots, so a label ending in
				// ":" ends in "..." instead.
				_analogWaiting.Text = QuavaLia.WndLblUploading.Remove(QuavaLia.WndLblUploading.Length - 1, 1) + "...";
				_analogWaiting.ShowInTaskbar = false;
				_analogWaiting.Owner = this;
				_analogWaiting.AllowsShowAnimation = false;
				_analogWaiting.AllowsHideAnimation = false;
				_analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				_analogWaiting.Cancel += new RoutedEventHandler(analogWating_Cancel);
				// Blocks until the worker or the cancel handler sets DialogResult. The main window
				// then closes only if nothing set _isCancelled.
				_analogWaiting.ShowDialog();
				if (!_isCancelled)
					Close();
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Marks the report as cancelled so the main window stays open, stops a worker that is
		/// still running, and closes the waiting dialog.
		/// </summary>
		void analogWating_Cancel(object sender, RoutedEventArgs e)
		{
			_isCancelled = true;

			if (_thread.IsAlive)
				_thread.Abort();

			_analogWaiting.DialogResult = true;
		}

        void Process()
        {
            try
            {
                try
                {
                    // Returns without uploading when the log is missing or its existence cannot be
                    // checked.
                    if (!File.Exists(_logPath))
                        return;
                }
                catch (Exception)
                {
                    return;
                }

                var upload = new ReportUpload(_logPath, _email, App.Version);
                try
                {
                    // A false result shows an upload error but still counts as finished, so the
                    // main window closes.
                    if (!upload.Send())
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                        {
                            DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextUploadingError);
                        }));
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
                        // Set on the UI thread, so btnOk_Click sees it once ShowDialog returns and
                        // keeps the window open.
                        _isCancelled = true;
                    }));
                }
                // Runs after either outcome and closes the waiting dialog on the UI thread, which
                // lets ShowDialog in btnOk_Click return.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                {
                    if (_analogWaiting != null)
                        _analogWaiting.DialogResult = true;
                }));
            }
            catch (Exception)
            { }
        }

        #endregion // Helpers

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		#region Member Data

		private string _logPath;
		private string _email;
		private AnalogWaitingInstance _analogWaiting;
		private Thread _thread;
		/// <summary>
		/// Written by the cancel handler and by the connection-error path, and read after the
		/// waiting dialog closes.
		/// </summary>
		private bool _isCancelled;

		#endregion // Member Data

        private void NonRectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings the window to the front when it loads without focus.
            if (!IsActive)
            {
                Activate();
            }
        }

        private void NonRectWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // When the window is set as topmost, the first mouse move over it clears that state,
            // so other windows can cover it again.
            if (Topmost)
            {
                Topmost = false;
            }
        }
    }
}
