/*
 * Gives view models change notification. OnPropertyChanged raises PropertyChanged with the given
 * name and does nothing while there are no subscribers.
 */
namespace VideoConverter.ViewModels
{
  using System.ComponentModel;

  public abstract class ViewModelBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
