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
				_isCancelled = false;

				_email = tbEmail.Text;
				_thread = new Thread(new ThreadStart(Process));
				_thread.SetApartmentState(ApartmentState.MTA);
				_thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
				_thread.Start();

				_analogWaiting = new AnalogWaitingInstance();
				ThemeManager.ApplyTheme(_analogWaiting, "BlueGreen");
				_analogWaiting.InitializeStyle();
				_analogWaiting.Text = QuavaLia.WndLblUploading.Remove(QuavaLia.WndLblUploading.Length - 1, 1) + "...";
				_analogWaiting.ShowInTaskbar = false;
				_analogWaiting.Owner = this;
				_analogWaiting.AllowsShowAnimation = false;
				_analogWaiting.AllowsHideAnimation = false;
				_analogWaiting.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				_analogWaiting.Cancel += new RoutedEventHandler(analogWating_Cancel);
				_analogWaiting.ShowDialog();
				if (!_isCancelled)
					Close();
			}
			catch (Exception)
			{ }
		}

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
                    if (!File.Exists(_logPath))
                        return;
                }
                catch (Exception)
                {
                    return;
                }

                HttpWebRequest request;

                if (App.Version != null)
                {
                    request = (HttpWebRequest)WebRequest.Create("http://reports.example/uploader.php?version=" + App.Version);
                }
                else
                {
                    request = (HttpWebRequest)WebRequest.Create("http://reports.example/uploader.php");
                }

                request.Method = "POST";
                var data = DateTime.Now.Ticks.ToString("x", System.Globalization.CultureInfo.InvariantCulture);
                request.ContentType = "multipart/form-data; boundary=" + data;

                var sb = new StringBuilder();
                string boundary = "--";
                string crlf = "\r\n";
                sb.Append(boundary).Append(data).Append(crlf);
                sb.Append("Content-Disposition: form-data; name=\"uploadedfile\"; filename=\"" + Guid.NewGuid().ToString() + "\"");
                sb.Append(crlf);
                sb.Append(crlf);

                sb.Append(_email + "\n");
                using (StreamReader sr = new StreamReader(_logPath))
                {
                    sb.Append(sr.ReadToEnd());
                }

                sb.Append(boundary).Append(data).Append(crlf);

                byte[] dataProper = Encoding.UTF8.GetBytes(sb.ToString());
                request.ContentLength = dataProper.Length;
                try
                {
                    using (Stream rqst = request.GetRequestStream())
                    {
                        rqst.Write(dataProper, 0, dataProper.Length);
                        rqst.Close();
                    }

                    using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                    {
                        using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                        {
                            string resultHtml = sr.ReadToEnd();
                            if (!resultHtml.Contains("has been uploaded"))
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                                {
                                    DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextUploadingError);
                                }));
                        }
                    }
                }
                catch (Exception)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)(() =>
                    {
                        DravotoDialog.Show(QuavaLia.MsgTitleConnectionError, QuavaLia.MsgTextConnectionError);
                        _isCancelled = true;
                    }));
                }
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
		private bool _isCancelled;

		#endregion // Member Data

        private void NonRectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsActive)
            {
                Activate();
            }
        }

        private void NonRectWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (Topmost)
            {
                Topmost = false;
            }
        }
    }
}
