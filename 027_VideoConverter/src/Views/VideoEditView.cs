using System.Windows;
using PlayerLib;

namespace VideoConverter.Views
{
	/// <summary>
	/// Host window of the video track editor; VideoEditViewManage is its editor window.
	/// </summary>
	public class VideoEditView : EditView
	{
		public Player Player { get; set; }

		public VideoEditViewManage _viewEditViewManage;

		public VideoEditView()
		{
			_viewEditViewManage = new VideoEditViewManage(this);
		}

		protected override Window Manage => _viewEditViewManage;
	}
}
