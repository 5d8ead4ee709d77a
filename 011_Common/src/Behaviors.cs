namespace Common
{
    #region using
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Dravoto.CustomControls;

    #endregion using

    public class LastDragEventArgsHandler
    {
        /// <summary>
        /// Setting this to true on a Control routes its Drop events to the command from
        /// CommandBehavior. Setting it to false detaches them, and other element types are ignored.
        /// </summary>
        public static readonly DependencyProperty HandleDropProperty =
            DependencyProperty.RegisterAttached(
            "HandleDrop", typeof(bool), typeof(LastDragEventArgsHandler),
            new FrameworkPropertyMetadata(false, OnHandleDropChanged));
        private static void OnHandleDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control ctl = d as Control;

            if (ctl != null)
            {
                // The callback runs only when the value actually changes, so setting true twice
                // does not subscribe twice.
                if ((bool)e.NewValue)
                {
                    ctl.Drop += ControlDrop;
                }
                else
                {
                    ctl.Drop -= ControlDrop;
                }
            }
        }
        private static void ControlDrop(object sender, DragEventArgs e)
        {
            Control c = (Control)sender;
            // A command must be set on the same control. The DragEventArgs is passed as the
            // parameter, and CanExecute is not consulted.
            ICommand command = CommandBehavior.GetCommand(c);
            command.Execute(e);
        }

        #region Attach method
        public static bool GetHandleDrop(DependencyObject d)
        {
            return (bool)d.GetValue(HandleDropProperty);
        }
        public static void SetHandleDrop(DependencyObject d, bool value)
        {
            d.SetValue(HandleDropProperty, value);
        }

        #endregion Attach method        
    }

    /// <summary>
    /// Defines a collection of behaviors that are set on a dependency object.  This is a 
    /// freezable type in order for the collection to be set as a dependency property
    /// as well as be used within a style.
    /// </summary>
    public class BehaviorBindingCollection : FreezableCollection<BehaviorBinding>
    {
        /// <summary>
        /// The dependency object to which we attach our list of behavior bindings.
        /// </summary>
        public DependencyObject Owner { get; set; }
    }
}
