/*
 * Base class for view models that raises PropertyChanged for a given property name. The null check
 * skips raising the event when nothing is subscribed.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;

namespace Common.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
