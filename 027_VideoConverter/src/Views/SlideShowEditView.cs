using System.Windows;
using PlayerLib;

namespace VideoConverter.Views
{
	/// <summary>
	/// Host window of the slideshow editor (SlideShowEditViewModel); SlideShowEditViewManage is its editor window.
	/// </summary>
	public class SlideShowEditView : EditView
	{
		public Player player;

		public SlideShowEditViewManage _viewEditViewManage;

		public SlideShowEditView()
		{
			_viewEditViewManage = new SlideShowEditViewManage(this);
		}

		protected override Window Manage => _viewEditViewManage;
	}
}
