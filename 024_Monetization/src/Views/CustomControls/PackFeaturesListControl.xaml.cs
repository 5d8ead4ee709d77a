/*
 * Shows a list of feature strings in two columns. Items at even indexes go to LeftColumn and those
 * at odd indexes go to RightColumn. Both columns are rebuilt each time PackFeatures receives a new
 * list. MarkerStyle defaults to PackFeaturesStyle.Default and is only stored for the layout to
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Monetization.Model;


namespace Monetization.Views.CustomControls
{
	public partial class PackFeaturesListControl : UserControl
	{
	    public PackFeaturesListControl()
		{
			this.InitializeComponent();
		}

	    public static readonly DependencyProperty PackFeaturesProperty =
	        DependencyProperty.Register("PackFeatures", typeof(IList<string>), typeof(PackFeaturesListControl),
	            new PropertyMetadata(PackFeaturesChanged));

	    private static void PackFeaturesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
	        // A null or non-list new value leaves both columns as they were.
	        if (d is PackFeaturesListControl self && e.NewValue is IList<string> source)
	        {
	            // ItemsSource is cleared first because WPF refuses to modify Items while an
	            // ItemsSource is set.
	            self.LeftColumn.ItemsSource = null;
	            self.RightColumn.ItemsSource = null;
	            self.LeftColumn.Items.Clear();
	            self.RightColumn.Items.Clear();
	       
	            // Example: for [A, B, C, D, E], the left column shows A, C, E and the right column
	            // shows B, D.
	            self.LeftColumn.ItemsSource = source.Where((item, i) => i%2 == 0);
	            self.RightColumn.ItemsSource = source.Where((item, i) => i % 2 != 0);
	        }
	    }

	    public IList<string> PackFeatures
	    {
	        get { return (IList<string>)GetValue(PackFeaturesProperty); }
	        set { SetValue(PackFeaturesProperty, value); }
	    }

	    public static readonly DependencyProperty MarkerStyleProperty =
	        DependencyProperty.Register("MarkerStyle", typeof(PackFeaturesStyle), typeof(PackFeaturesListControl),
	            new PropertyMetadata(PackFeaturesStyle.Default));

        public PackFeaturesStyle MarkerStyle
	    {
	        get { return (PackFeaturesStyle) GetValue(MarkerStyleProperty); }
	        set { SetValue(MarkerStyleProperty, value); }
	    }
	}
}
