// Part of the stand-in for MahApps.Metro 1.x (not served by NuGet here): the dimming layer that
// MetroWindow.ShowOverlayAsync lays over the window's content while a dialog is shown.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Fills the adorned element with a half-transparent brush and takes its mouse input.
    /// </summary>
    internal class OverlayAdorner : Adorner
    {
        private static readonly Brush m_OverlayBrush = CreateBrush();

        public OverlayAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = true;
        }

        private static Brush CreateBrush()
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00));
            brush.Freeze();
            return brush;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(m_OverlayBrush, null, new Rect(AdornedElement.RenderSize));
        }
    }
}
