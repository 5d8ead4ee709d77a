using System;
using System.Windows;
using System.Windows.Navigation;
using System.Threading.Tasks;
using System.Net;
using System.Windows.Controls;
using System.ComponentModel;

namespace VideoConverter.Views
{
	public partial class BrowserView : Window
	{
		public string Url { get; private set; }

		public bool IsRedirectedToLocalHost { get; private set; }

		public BrowserView()
		{
			InitializeComponent();
		}

		public BrowserView(string url, bool forceLogin) : this()
		{
			Url = url;

			if (forceLogin)
			{
				ClearCookie(new Uri(url));
			}

			WebBrowser.Navigate(url);
		}

		/// <summary>
		/// Expires every cookie the application sees for this address so the sign-in page cannot
		/// reuse an earlier session.
		/// </summary>
		private void ClearCookie(Uri url)
		{
			string cookies = string.Empty;

			try
			{
				cookies = Application.GetCookie(url);
			}
			catch (Win32Exception)
			{

			}

			if (!string.IsNullOrEmpty(cookies))
			{
				string[] cookieArray = cookies.Split(';');

				foreach (string cookie in cookieArray)
				{
					// Skips pieces with no name before '=', such as empty fragments left by a
					// trailing ';'.
					if (cookie.IndexOf('=') > 0)
					{
						int index = cookie.IndexOf('=');
						string name = cookie.Substring(0, index).Trim();
						DeleteSingleCookie(name, url);
					}
				}
			}
		}

		private void DeleteSingleCookie(string name, Uri url)
		{
			var yesterday = DateTime.UtcNow - TimeSpan.FromDays(1);
			string cookieValue = $"{name}=; expires={yesterday.ToString("R")}; path=/; domain=.google.com";
			Application.SetCookie(url, cookieValue);
		}

		/// <summary>
		/// A navigation to localhost marks the end of sign-in: the request is still made in the
		/// background, the flag is set and the window closes.
		/// </summary>
		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			if (e.Uri.Host == "localhost")
			{
				Task.Factory.StartNew(() =>
				{
					WebRequest.Create(e.Uri).GetResponse();
				});

				IsRedirectedToLocalHost = true;

				Close();
			}
		}
	}
}
