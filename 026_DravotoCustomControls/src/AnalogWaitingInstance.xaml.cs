/*
 * Concrete waiting window whose content comes from its XAML. InitializeStyle sets its style to the
 * AnalogWaitingStyle resource, or to null when that resource is not found.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// Логика взаимодействия для AnalogWaitingInstance.xaml
    /// </summary>
    public partial class AnalogWaitingInstance : AnalogWaiting
    {
        public AnalogWaitingInstance()
        {
            InitializeComponent();
        }

        public void InitializeStyle()
        {
            this.Style = (Style)TryFindResource("AnalogWaitingStyle");  
        }
    }
}
