/*
 * IView that opens no window: ShowDialog raises DialogShown and returns true, and Close does
 * nothing.
 */
using System;
using System.Windows;
using ConverterCommon.Tools;

namespace VideoConverter.Views
{
    public class WebPackNotificationPopupViewSpy : IView
    {
        public event Action DialogShown;

        public Window Owner
        {
            get;
            set;
        }

        public object DataContext { get; set; }

        public bool? ShowDialog()
        {
            // With no subscriber nothing is raised, yet true is still returned.
            DialogShown?.Invoke();
            return true;
        }

        public void Close()
        {
            return;
        }
    }
}
