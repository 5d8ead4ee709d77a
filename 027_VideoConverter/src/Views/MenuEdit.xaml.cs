/*
 * Edit menu handlers that act on the main window. They reach the main view model and the selected
 * track row through MainView's static instance, then forward each click to a list operation or to
 * the row's own commands.
 */
using System.Windows;
using VideoConverter.ViewModels;
using VideoConverter.ViewModels.TrackViewModels;
using System.Windows.Controls;
using Dravoto.CustomControls;

using Menu = Dravoto.CustomControls.Menu;


namespace VideoConverter.Views
{
  public partial class MenuEdit : RadioMenuItem
  {

    public MenuEdit()
    {
      InitializeComponent();
    }

    private static MainViewModel Main
    {
      get { return (MainViewModel)MainView._MainView.DataContext; }
    }

    /// <summary>
    /// Null when nothing is selected or the item is not a TrackViewModel; the handlers below then
    /// do nothing through their null-conditional calls.
    /// </summary>
    private static TrackViewModel SelectedRow
    {
      get { return MainView._MainView.lstTracks.SelectedItem as TrackViewModel; }
    }

    // An address (or a file's path) on the clipboard joins the list as a dropped one does.
    private void PasteClick(object sender, RoutedEventArgs e)
    {
      // The clipboard text goes in whole as one item, even when it spans several lines.
      Main.AddFiles(new[] { Clipboard.GetText() });
    }

    private void RemoveClick(object sender, RoutedEventArgs e)
    {
      SelectedRow?.DeleteCommand.Execute(null);
    }

    private void RemoveAllClick(object sender, RoutedEventArgs e)
    {
      Main.RemoveAllTracks();
    }

    private void EditClick(object sender, RoutedEventArgs e)
    {
      SelectedRow?.EditCommand.Execute(null);
    }

    // A slideshow's last audio entry ("add audio...") opens its file dialog.
    private void AudioClick(object sender, RoutedEventArgs e)
    {
      // Rows of any other track type ignore the click; with three audio entries, the index becomes
      // 2.
      if (SelectedRow is SlideShowTrackViewModel row)
        row.AudioPropsIndex = row.CollectionAudioProps.Count - 1;
    }

    private void RenameClick(object sender, RoutedEventArgs e)
    {
      // Renaming is left to the main view, which owns the track list.
      MainView._MainView.RenameSelectedTrack();
    }

  }
}
