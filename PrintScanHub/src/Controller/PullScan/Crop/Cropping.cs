using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PrintScanHub.Controller.PullScan.Crop
{
    /// <summary>
    /// The crop frame laid over the page preview: the area outside the frame is covered with Fill,
    /// the frame is moved by dragging it and sized by its eight handles, never beyond the preview
    /// nor below the minimum size. ClippingRectangle is in preview coordinates.
    /// </summary>
    public class Cropping : Adorner
    {
        #region Variables

        private const double THUMB_SIZE = 10;

        /// <summary>
        /// Preview pixels per image pixel, set before a frame is made; the minimum size is given in
        /// image pixels.
        /// </summary>
        public static double xRatio = 1;
        public static double yRatio = 1;

        public event RoutedEventHandler CropChanged;

        private readonly VisualCollection m_Visuals;
        private readonly Thumb m_MoveThumb;
        private readonly Thumb[] m_SizeThumbs;
        private readonly double m_MinWidth;
        private readonly double m_MinHeight;
        private Rect m_ClippingRectangle;
        private Brush m_Fill = Brushes.Transparent;

        /// <summary>
        /// The side each handle moves: -1 left or top, 1 right or bottom, 0 neither.
        /// </summary>
        private static readonly int[,] m_ThumbSides = { { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 1 }, { -1, 1 }, { -1, 0 } };

        #endregion

        #region Constructor

        public Cropping(FrameworkElement adornedElement, Rect rect, double minWidth, double minHeight) : base(adornedElement)
        {
            m_ClippingRectangle = rect;
            m_MinWidth = minWidth;
            m_MinHeight = minHeight;
            m_Visuals = new VisualCollection(this);

            // The frame itself, invisible, takes the drags that move it.
            m_MoveThumb = new Thumb { Opacity = 0, Cursor = Cursors.SizeAll };
            m_MoveThumb.DragDelta += (sender, e) => ChangeRectangle(e.HorizontalChange, e.VerticalChange, 0, 0);
            m_Visuals.Add(m_MoveThumb);

            Cursor[] cursors = { Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE };
            m_SizeThumbs = new Thumb[8];
            for (int i = 0; i < m_SizeThumbs.Length; i++)
            {
                int horizontal = m_ThumbSides[i, 0];
                int vertical = m_ThumbSides[i, 1];
                m_SizeThumbs[i] = new Thumb { Width = THUMB_SIZE, Height = THUMB_SIZE, Cursor = cursors[i % 4] };
                m_SizeThumbs[i].DragDelta += (sender, e) => ChangeRectangle(e.HorizontalChange, e.VerticalChange, horizontal, vertical);
                m_Visuals.Add(m_SizeThumbs[i]);
            }
        }

        #endregion

        #region Properties

        public Rect ClippingRectangle
        {
            get { return m_ClippingRectangle; }
        }

        /// <summary>
        /// Covers the area outside the frame.
        /// </summary>
        public Brush Fill
        {
            get { return m_Fill; }
            set
            {
                m_Fill = value;
                InvalidateVisual();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return m_Visuals.Count; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows or hides the handles; hidden, the frame cannot be moved or sized.
        /// </summary>
        public void LockThumb(Visibility visibility)
        {
            m_MoveThumb.Visibility = visibility;
            foreach (Thumb thumb in m_SizeThumbs)
            {
                thumb.Visibility = visibility;
            }
        }

        /// <summary>
        /// Moves the frame (both sides 0) or the sides of a handle by the drag, inside the preview
        /// and no smaller than the minimum size.
        /// </summary>
        private void ChangeRectangle(double changeX, double changeY, int horizontal, int vertical)
        {
            Size bounds = AdornedElement.RenderSize;
            double minWidth = Math.Min(m_MinWidth * xRatio, bounds.Width);
            double minHeight = Math.Min(m_MinHeight * yRatio, bounds.Height);
            double left = m_ClippingRectangle.Left;
            double top = m_ClippingRectangle.Top;
            double right = m_ClippingRectangle.Right;
            double bottom = m_ClippingRectangle.Bottom;

            if (horizontal == 0 && vertical == 0)
            {
                changeX = Math.Max(-left, Math.Min(changeX, bounds.Width - right));
                changeY = Math.Max(-top, Math.Min(changeY, bounds.Height - bottom));
                left += changeX;
                right += changeX;
                top += changeY;
                bottom += changeY;
            }
            if (horizontal < 0)
            {
                left = Math.Max(0, Math.Min(left + changeX, right - minWidth));
            }
            if (horizontal > 0)
            {
                right = Math.Min(bounds.Width, Math.Max(right + changeX, left + minWidth));
            }
            if (vertical < 0)
            {
                top = Math.Max(0, Math.Min(top + changeY, bottom - minHeight));
            }
            if (vertical > 0)
            {
                bottom = Math.Min(bounds.Height, Math.Max(bottom + changeY, top + minHeight));
            }

            m_ClippingRectangle = new Rect(left, top, right - left, bottom - top);
            InvalidateArrange();
            InvalidateVisual();
            if (CropChanged != null)
            {
                CropChanged(this, new RoutedEventArgs());
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Visuals[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect rect = m_ClippingRectangle;
            m_MoveThumb.Arrange(rect);
            for (int i = 0; i < m_SizeThumbs.Length; i++)
            {
                double x = rect.Left + (m_ThumbSides[i, 0] + 1) * rect.Width / 2 - THUMB_SIZE / 2;
                double y = rect.Top + (m_ThumbSides[i, 1] + 1) * rect.Height / 2 - THUMB_SIZE / 2;
                m_SizeThumbs[i].Arrange(new Rect(x, y, THUMB_SIZE, THUMB_SIZE));
            }
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry outside = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(new Rect(AdornedElement.RenderSize)), new RectangleGeometry(m_ClippingRectangle));
            drawingContext.DrawGeometry(m_Fill, null, outside);
            drawingContext.DrawRectangle(null, new Pen(Brushes.White, 1), m_ClippingRectangle);
        }

        #endregion
    }
}
