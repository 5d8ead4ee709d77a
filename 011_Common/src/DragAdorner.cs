/*
 * Draws a rectangle, filled with the given brush and sized to the given size, over an adorned
 * element, and moves it by a left and top offset as a drag preview. The offsets are kept in two
 * fields. GetDesiredTransform adds them as a translation after the base transform. Each offset
 * setter, and SetOffsets, then asks the parent AdornerLayer to update so the new offsets take
 * effect. Measure and arrange are passed straight to the single rectangle child.
 */
namespace Common
{
    #region using
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Shapes;

    #endregion using

    /// <summary>
    /// Visual adorner for Drag&Drop
    /// </summary>
    public class DragAdorner : Adorner
    {
        #region Main implementation
        private readonly Rectangle _child;
        private double _leftOffset;
        private double _topOffset;

        #region Constructor

        /// <summary>
        /// Visual adorner for Drag&Drop
        /// </summary>
        /// <param name="adornedElement">Visual item to handle drag&drop</param>
        /// <param name="size">Size of adorned visual element</param>
        /// <param name="brush">Brush for adorning visual element</param>
        public DragAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            // IsHitTestVisible is false so the rectangle does not catch mouse input while it sits
            // over other elements during a drag.
            var rectangle = new Rectangle
                                {
                                    Fill = brush,
                                    Width = size.Width,
                                    Height = size.Height,
                                    IsHitTestVisible = false
                                };

            _child = rectangle;
        }

        #endregion Constructor

        /// <summary>
        /// The group applies its children in order, so the base placement comes first and the
        /// offset second. For example, offsets of (10, 5) move the rectangle 10 units right and 5
        /// down from where the base transform puts it.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }
        public double OffsetLeft
        {
            get { return _leftOffset; }
            set {
                _leftOffset = value;
                UpdateLocation();
            }
        }
        public double OffsetTop
        {
            get { return _topOffset; }
            set {
                _topOffset = value;
                UpdateLocation();
            }
        }
        /// <summary>
        /// Sets both fields before a single layer update, rather than the two updates that setting
        /// OffsetLeft and then OffsetTop would cause.
        /// </summary>
        public void SetOffsets(double left, double top)
        {
            _leftOffset = left;
            _topOffset = top;
            UpdateLocation();
        }
        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure( constraint );
            return _child.DesiredSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }
        /// <summary>
        /// The index is not checked, since the rectangle is the only child that VisualChildrenCount
        /// reports.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        /// <summary>
        /// Does nothing until the adorner sits in an AdornerLayer. Before that, offset changes are
        /// only stored and show up once the layer lays it out.
        /// </summary>
        private void UpdateLocation()
        {
            var adornerLayer = Parent as AdornerLayer;
            if ( adornerLayer != null )
                adornerLayer.Update(AdornedElement);
        }

        #endregion Main implementation
    }
}
