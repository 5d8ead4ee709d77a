using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace Dravoto.CustomControls
{ 
  /// <summary>
  /// Implements shadow border for windows of any shape.
  /// </summary>
  public class NonRectWindowJamShadow : ShadowChrome
  {
    #region measures and brushes
    /// <summary>
    /// Shadow effect opacity
    /// </summary>
    const int ShadowOpacity = 80;

    /// <summary>
    /// Gradient brush for the right shadow
    /// </summary>
    private static LinearGradientBrush _rightBrush;

    /// <summary>
    /// Gradient brush for the bottom shadow
    /// </summary>
    private static LinearGradientBrush _bottomBrush;

    /// <summary>
    /// Gradient brush for the left shadow
    /// </summary>
    private static LinearGradientBrush _leftBrush;

    /// <summary>
    /// Gradient brush for the top shadow
    /// </summary>
    private static LinearGradientBrush _topBrush;

    /// <summary>
    /// Gradient brush for the bottom/right corner shadow
    /// </summary>
    private static RadialGradientBrush _bottomRightBrush;

    /// <summary>
    /// Gradient brush for the top/right corner shadow
    /// </summary>
    private static RadialGradientBrush _topRightBrush;

    /// <summary>
    /// Gradient brush for the bottom/left corner shadow
    /// </summary>
    private static RadialGradientBrush _bottomLeftBrush;

    /// <summary>
    /// Gradient brush for the top/left corner shadow
    /// </summary>
    private static RadialGradientBrush _topLeftBrush;
    #endregion  

    #region constructor

    /// <summary>
    /// Implements class constructor. Overrides the default margin and
    /// creates the shadow brushes.
    /// </summary>
    static NonRectWindowJamShadow()
    {
      // Default margin for every instance: no top margin, because the top shadow is drawn inside
      // the control's bounds.
      FrameworkElement.MarginProperty.OverrideMetadata(typeof(NonRectWindowJamShadow), new FrameworkPropertyMetadata(new Thickness(4, 0, 4, 6)));

      // The brushes are static and shared by all instances, so they are built once here, before
      // any render.
      CreateBrushes();
    }

    #endregion

    #region rendering

    /// <summary>
    /// Renders shadow effect depending on window shape
    /// </summary>
    /// <param name="drawingContext"></param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      if (!HasShadow)
        return;

      // Every strip and corner is sized from ShadowSize, so a zero or negative size, or a control
      // too narrow or too short to hold the strips, would give rectangles with negative extents; nothing
      // is drawn then.
      if (ShadowSize <= 0 || this.ActualWidth < ShadowSize * 5 || this.ActualHeight < ShadowSize * 4.5 + 2)
        return;

      // render shadow effect
      var right = new Rect(this.ActualWidth - ShadowSize, ShadowSize * 2 + 2, ShadowSize, this.ActualHeight - ShadowSize * 4.5 - 2);
      drawingContext.DrawRectangle(_rightBrush, null, right);

      // The bottom strip is 1.5 shadows tall, so half of it extends below the control's bottom
      // edge; the default bottom margin of 6 leaves room for that overflow.
      var bottom = new Rect(ShadowSize * 2.5, this.ActualHeight - ShadowSize, this.ActualWidth - ShadowSize * 5, ShadowSize * 1.5);
      drawingContext.DrawRectangle(_bottomBrush, null, bottom);

      var left = new Rect(0, ShadowSize * 2 + 2, ShadowSize, this.ActualHeight - ShadowSize * 4.5 - 2);
      drawingContext.DrawRectangle(_leftBrush, null, left);

      var top = new Rect(ShadowSize * 1.5, ShadowSize / 2, this.ActualWidth - ShadowSize * 3, ShadowSize);
      drawingContext.DrawRectangle(_topBrush, null, top);

      var bottomLeft = new Rect(0, this.ActualHeight - ShadowSize * 2.5, ShadowSize * 2.5, ShadowSize * 3);
      drawingContext.DrawRectangle(_bottomLeftBrush, null, bottomLeft);

      var bottomRight = new Rect(this.ActualWidth - ShadowSize * 2.5, this.ActualHeight - ShadowSize * 2.5, ShadowSize * 2.5, ShadowSize * 3);
      drawingContext.DrawRectangle(_bottomRightBrush, null, bottomRight);


      // Top pieces start half a shadow down, so the top shadow is inset from the window's upper
      // edge; the extra 2 lines them up with the side strips that begin at ShadowSize * 2 + 2.
      var topLeft = new Rect(0, ShadowSize / 2, ShadowSize * 1.5, ShadowSize * 1.5+2);
      drawingContext.DrawRectangle(_topLeftBrush, null, topLeft);

       var topRight = new Rect(this.ActualWidth - ShadowSize * 1.5, ShadowSize / 2, ShadowSize * 1.5, ShadowSize*1.5 + 2);
      drawingContext.DrawRectangle(_topRightBrush, null, topRight);
    }

    #endregion

    #region brushes

    /// <summary>
    /// Creates brush objects for shadow effect
    /// </summary>
    private static void CreateBrushes()
    {
      Color c0 = Color.FromArgb(ShadowOpacity, 92, 85, 82);
      Color c1 = Color.FromArgb(130, 92, 85, 82);
      Color c2 = Color.FromArgb(100, 92, 85, 82);
      Color noColor = Color.FromArgb(0, 0, 0, 0);

      // gradients for straight edges
      GradientStopCollection gsStraight = new GradientStopCollection(2);
      gsStraight.Add(new GradientStop(c0, 0));
      gsStraight.Add(new GradientStop(noColor, 1));
      
      GradientStopCollection gsBottom = new GradientStopCollection(2);
      gsBottom.Add(new GradientStop(c2, 0));
      gsBottom.Add(new GradientStop(noColor, 1));

      GradientStopCollection gsTop = new GradientStopCollection(2);
      // Starting at 0.3 keeps the first 30% of the top gradient at full shadow colour before it
      // fades.
      gsTop.Add(new GradientStop(c0, 0.3));
      gsTop.Add(new GradientStop(noColor, 1));

      // gradient for corners
      GradientStopCollection gsCorner = new GradientStopCollection(2);
      gsCorner.Add(new GradientStop(c1, 0.25));
      gsCorner.Add(new GradientStop(noColor, 1));
      
      _rightBrush = new LinearGradientBrush(gsStraight, new Point(0, 0.5), new Point(1, 0.5));
      _bottomBrush = new LinearGradientBrush(gsBottom, new Point(0.5, 0), new Point(0.5, 1));
      // The end points reverse the right brush so the shadow is darkest next to the window and
      // fades outward.
      _leftBrush = new LinearGradientBrush(gsStraight, new Point(1, 0), new Point(0, 0));
      _topBrush = new LinearGradientBrush(gsStraight, new Point(0, 1), new Point(0, 0));

      // Frozen brushes cannot change, which lets the shared static instances be used by every
      // control without copying.
      _rightBrush.Freeze();
      _bottomBrush.Freeze();
      _leftBrush.Freeze();
      _topBrush.Freeze();

      // With the centre at a corner of the brush's box and radius 1, the fade spreads outward from
      // the corner that touches the window.
      _bottomRightBrush = new RadialGradientBrush(gsCorner)
      {
        GradientOrigin = new Point(0, 0),
        Center = new Point(0, 0),
        RadiusX = 1,
        RadiusY = 1
      };
      _bottomRightBrush.Freeze();

      _bottomLeftBrush = new RadialGradientBrush(gsCorner)
      {
        GradientOrigin = new Point(1, 0),
        Center = new Point(1, 0),
        RadiusX = 1,
        RadiusY = 1
      };
      _bottomLeftBrush.Freeze();

      _topLeftBrush = new RadialGradientBrush(gsTop)
      {
        GradientOrigin = new Point(1, 1),
        Center = new Point(1, 1),
        RadiusX = 1,
        RadiusY = 1
      };
      _topLeftBrush.Freeze();

       _topRightBrush = new RadialGradientBrush(gsTop)
      {
        GradientOrigin = new Point(0, 1),
        Center = new Point(0, 1),
        RadiusX = 1,
        RadiusY = 1
      };
      _topRightBrush.Freeze();
    }
    #endregion
  }
}
