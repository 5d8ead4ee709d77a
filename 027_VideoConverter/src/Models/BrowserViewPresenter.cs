using System;
using System.Windows;
using VideoConverter.Views;

namespace VideoConverter.Models
{
	public class BrowserViewPresenter : IBrowserViewPresenter
	{
		private readonly Window _owner;
		private BrowserView _browserView;

		public string Url { get; set; }

		public bool ForceLogin { get; set; }

		/// <summary>
		/// False before the dialog has ever been shown.
		/// </summary>
		public bool IsRedirectedToLocalHost { get { return _browserView?.IsRedirectedToLocalHost ?? false; }}

		public BrowserViewPresenter(Window owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Builds a fresh window on each call, so the redirect flag reflects only the latest
		/// dialog.
		/// </summary>
		public void ShowIfNeeded()
		{
			_browserView = new BrowserView(Url, ForceLogin) { Owner = _owner };
			_browserView.ShowDialog();
		}

		public void Close()
		{
			_browserView?.Close();
		}

		public event EventHandler PopupShown;
	}
}
