/*
 * Draws a soft drop shadow as eight gradient rectangles inside the element's bounds and beneath
 * its child: four edge strips use linear gradients and four corners use radial ones. The static
 * constructor builds the brushes once, freezes them, and shares them across all instances.
 * OnRender only computes rectangles from ActualWidth, ActualHeight and ShadowSize, and draws
 * nothing when HasShadow is false or the element is too small.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dravoto.CustomControls
{
	public class ShadowChrome : Decorator
	{
		/// <summary>
		/// Alpha byte for the dark end of every gradient: 80 of 255, which is about 31% opaque
		/// black.
		/// </summary>
		private const int ShadowOpacity = 80;
		private static LinearGradientBrush _rightBrush;
		private static LinearGradientBrush _bottomBrush;
		private static LinearGradientBrush _leftBrush;
		private static LinearGradientBrush _topBrush;
		private static RadialGradientBrush _bottomRightBrush;
		private static RadialGradientBrush _topRightBrush;
		private static RadialGradientBrush _bottomLeftBrush;
		private static RadialGradientBrush _topLeftBrush;

		public static readonly DependencyProperty ShadowSizeProperty;
		public static readonly DependencyProperty HasShadowProperty;
		
		public double ShadowSize
		{
			get { return (double)GetValue(ShadowSizeProperty); }
			set { SetValue(ShadowSizeProperty, value); }
		}

		public bool HasShadow
		{
			get { return (bool)GetValue(HasShadowProperty); }
			set { SetValue(HasShadowProperty, value); }
		}

		/// <summary>
		/// Runs once per type before first use. The brushes exist before any OnRender call, so the
		/// render code never checks them for null.
		/// </summary>
		static ShadowChrome()
		{
			ShadowSizeProperty = DependencyProperty.Register("ShadowSize", typeof(double), typeof(ShadowChrome),
			  new PropertyMetadata(4.0));
			
			HasShadowProperty = DependencyProperty.Register("HasShadow", typeof(bool), typeof(ShadowChrome),
			  new PropertyMetadata(true));

			// Default Margin of 4 on the left, 0 on top, 4 on the right and 6 at the bottom for
			// every ShadowChrome, unless it is set locally or by a style.
			FrameworkElement.MarginProperty.OverrideMetadata(typeof(ShadowChrome), new FrameworkPropertyMetadata(new Thickness(4, 0, 4, 6)));
			CreateBrushes();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (!this.HasShadow)
			{
				return;
			}

			// Skip drawing when the size is zero or negative, or the element is narrower than three
			// shadow widths or shorter than three and a half, so no rectangle gets a negative size.
			// With ShadowSize 4 the element needs at least 12 by 14.
			if (this.ShadowSize <= 0 ||
				 this.ActualWidth < this.ShadowSize * 3 ||
				 this.ActualHeight < this.ShadowSize * 3.5)
			{
				return;
			}

			// The side strips run from two sizes below the top to 1.5 sizes above the bottom. With
			// size 4 and an element of 100 by 50, the right strip covers x 96 to 100 and y 8 to
			// 44, leaving both corner areas to the radial brushes.
			var rightRect = new Rect(this.ActualWidth - this.ShadowSize,
											 this.ShadowSize * 2,
											 this.ShadowSize,
											 this.ActualHeight - this.ShadowSize * 3.5);
			drawingContext.DrawRectangle(_rightBrush, null, rightRect);

			// The bottom strip starts one size above the bottom edge and is 1.5 sizes tall, so it
			// reaches half a size past ActualHeight. At size 4 and height 50 it spans y 46 to 52,
			// and x 6 to 94 for a width of 100.
			var bottomRect = new Rect(this.ShadowSize * 1.5,
											  this.ActualHeight - this.ShadowSize,
											  this.ActualWidth - this.ShadowSize * 3,
											  this.ShadowSize * 1.5);
			drawingContext.DrawRectangle(_bottomBrush, null, bottomRect);

			var leftRect = new Rect(0,
											this.ShadowSize * 2,
											this.ShadowSize,
											this.ActualHeight - this.ShadowSize * 3.5);
			drawingContext.DrawRectangle(_leftBrush, null, leftRect);

			// The top strip starts half a size down and is one size tall, at y 2 to 6 for size 4.
			// It lines up with the top corners, which also start at ShadowSize / 2.
			var topRect = new Rect(this.ShadowSize * 1.5,
											this.ShadowSize / 2,
											this.ActualWidth - this.ShadowSize * 3,
											this.ShadowSize);
			drawingContext.DrawRectangle(_topBrush, null, topRect);

			// The bottom corners are 1.5 sizes wide and 2 tall, so they share the bottom strip's
			// overhang: y 44 to 52 at size 4 and height 50. The top corners are 1.5-size squares
			// spanning y 2 to 8, where the side strips begin.
			var bottomLeftRect = new Rect(0,
												 this.ActualHeight - this.ShadowSize * 1.5,
												 this.ShadowSize * 1.5,
												 this.ShadowSize * 2);
			drawingContext.DrawRectangle(_bottomLeftBrush, null, bottomLeftRect);

			var bottomRightRect = new Rect(this.ActualWidth - this.ShadowSize * 1.5,
													 this.ActualHeight - this.ShadowSize * 1.5,
													 this.ShadowSize * 1.5,
													 this.ShadowSize * 2);
			drawingContext.DrawRectangle(_bottomRightBrush, null, bottomRightRect);

			var topLeftRect = new Rect(0,
												this.ShadowSize / 2,
												this.ShadowSize * 1.5,
												this.ShadowSize * 1.5);
			drawingContext.DrawRectangle(_topLeftBrush, null, topLeftRect);

			var topRightRect = new Rect(this.ActualWidth - this.ShadowSize * 1.5,
												 this.ShadowSize / 2,
												 this.ShadowSize * 1.5,
												 this.ShadowSize * 1.5);
			drawingContext.DrawRectangle(_topRightBrush, null, topRightRect);
		}

		private static void CreateBrushes()
		{
			var darkColor = Color.FromArgb(ShadowOpacity, 0, 0, 0);
			// Fully transparent black, so each fade changes only alpha and introduces no colour
			// cast.
			var lightColor = Color.FromArgb(0, 0, 0, 0);

			// Dark from offset 0. The other two collections hold full dark until 0.3 or 0.25, so
			// their corners stay darker further out from the inner point.
			var lightGradient = new GradientStopCollection(2)
									{
										new GradientStop(darkColor, 0.0),
				                        new GradientStop(lightColor, 1.0)
									};
			
			var modeSmoothGradient = new GradientStopCollection(2)
									{
										new GradientStop(darkColor, 0.3),
				                        new GradientStop(lightColor, 1.0)
									};
			
			// The bottom corners use hardGradient and the top corners modeSmoothGradient. Each
			// radial brush below sets Center and GradientOrigin on the point of its corner
			// rectangle that touches the element, for example the top-left point (0,0) for the
			// bottom-right corner. Its radius of 1 in relative units is the rectangle's own size,
			// so the fade runs toward the outer corner, and the transparent last stop pads
			// everything beyond it.
			var hardGradient = new GradientStopCollection(2)
									{
										new GradientStop(darkColor, 0.25),
				                        new GradientStop(lightColor, 1.0)
									};
			
			// Right
			_rightBrush = new LinearGradientBrush(
				lightGradient,
				new Point(0.0, 0.5),
				new Point(1.0, 0.5));

			// Bottom
			_bottomBrush = new LinearGradientBrush(
				lightGradient,
				new Point(0.5, 0.0),
				new Point(0.5, 1.0));

			// Left
			_leftBrush = new LinearGradientBrush(
				lightGradient,
				new Point(1.0, 0.0),
				new Point(0.0, 0.0));

			// Top
			_topBrush = new LinearGradientBrush(
				lightGradient,
				new Point(0.0, 1.0),
				new Point(0.0, 0.0));

			// Each edge brush above runs from dark on the side facing the element to transparent
			// outward. Freezing makes these shared static brushes unmodifiable and usable from any
			// thread; unfrozen, they would be tied to the thread that ran the static constructor.
			_rightBrush.Freeze();
			_bottomBrush.Freeze();
			_leftBrush.Freeze();
			_topBrush.Freeze();

			// BottomRight
			_bottomRightBrush = new RadialGradientBrush(hardGradient)
									{
										GradientOrigin = new Point(0, 0),
										Center = new Point(0, 0),
										RadiusX = 1,
										RadiusY = 1
									};
			_bottomRightBrush.Freeze();

			// BottomLeft
			_bottomLeftBrush = new RadialGradientBrush(hardGradient)
								   {
								   	GradientOrigin = new Point(1, 0),
									Center = new Point(1, 0),
									RadiusX = 1,
									RadiusY = 1
				                  };
			_bottomLeftBrush.Freeze();

			// TopLeft
			_topLeftBrush = new RadialGradientBrush(modeSmoothGradient)
							   {
							   	GradientOrigin = new Point(1, 1),
								Center = new Point(1, 1),
								RadiusX = 1,
								RadiusY = 1
				               };
			_topLeftBrush.Freeze();

			// TopRight
			_topRightBrush = new RadialGradientBrush(modeSmoothGradient)
								{
									GradientOrigin = new Point(0, 1),
									Center = new Point(0, 1),
									RadiusX = 1,
									RadiusY = 1
								 };
			_topRightBrush.Freeze();
		}
	}
}
