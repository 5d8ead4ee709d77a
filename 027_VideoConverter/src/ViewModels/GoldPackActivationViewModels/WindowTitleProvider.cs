/*
 * A non-visual WPF control that picks a window title. Title follows InstallingTitle while
 * IsInstalling is true and DefaultTitle otherwise, so XAML can bind a window's title to Title and
 * switch it by toggling one flag.
 */
namespace VideoConverter.ViewModels.GoldPackActivationViewModels
{
  using System.Windows;
  using System.Windows.Controls;

  internal class WindowTitleProvider : Control
  {

    /// <summary>
    /// Holds the computed result. A value set here directly lasts only until IsInstalling,
    /// DefaultTitle or InstallingTitle next changes.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
      DependencyProperty.Register("Title", typeof(string), typeof(WindowTitleProvider),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty DefaultTitleProperty =
      DependencyProperty.Register("DefaultTitle", typeof(string), typeof(WindowTitleProvider),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty InstallingTitleProperty =
      DependencyProperty.Register("InstallingTitle", typeof(string), typeof(WindowTitleProvider),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Defaults to false, so DefaultTitle is the title shown until this is set.
    /// </summary>
    public static readonly DependencyProperty IsInstallingProperty =
      DependencyProperty.Register("IsInstalling", typeof(bool), typeof(WindowTitleProvider),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    public string Title
    {
      get { return (string)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    public string DefaultTitle
    {
      get { return (string)GetValue(DefaultTitleProperty); }
      set { SetValue(DefaultTitleProperty, value); }
    }

    public string InstallingTitle
    {
      get { return (string)GetValue(InstallingTitleProperty); }
      set { SetValue(InstallingTitleProperty, value); }
    }

    public bool IsInstalling
    {
      get { return (bool)GetValue(IsInstallingProperty); }
      set { SetValue(IsInstallingProperty, value); }
    }

    /// <summary>
    /// Title is recomputed whenever IsInstalling, DefaultTitle or InstallingTitle changes, so
    /// binding DefaultTitle with IsInstalling left at false fills Title, and later edits to
    /// DefaultTitle or InstallingTitle reach Title at once.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // Setting Title inside this method re-enters it, but TitleProperty is not one of the three
      // checked here, so the recursion stops after one level.
      if (e.Property == IsInstallingProperty || e.Property == DefaultTitleProperty
        || e.Property == InstallingTitleProperty)
      {
        if (IsInstalling)
        {
          Title = InstallingTitle;
        }
        else
        {
          Title = DefaultTitle;
        }
      }
      // Called last so that the regular dependency property change handling runs for every
      // property, including Title.
      base.OnPropertyChanged(e);
    }
  }
}
