using System.Windows;
using PlayerLib;

namespace VideoConverter.Views
{
	/// <summary>
	/// Host window of the audio track editor (AudioEditViewModel); AudioEditViewManage is its editor window.
	/// </summary>
	public class AudioEditView : EditView
	{
		public Player player;

		public AudioEditViewManage _viewEditViewManage;

		public AudioEditView()
		{
			_viewEditViewManage = new AudioEditViewManage(this);
		}

		protected override Window Manage => _viewEditViewManage;
	}
}
