/*
 * Provides an attached string property for TextBlocks. Once set, it turns on ellipsis trimming and
 * shows the full Text as a tooltip only while the text does not fit. The check runs immediately
 * and again on every Loaded and SizeChanged event. Setting the property to null unsubscribes those
 * handlers. The property's own string is never used as the tooltip text; it only acts as the
 * switch.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrintScanHub.Common
{
    public class TextBlockUtils
    {
        #region Methods
        public static string GetAutoTooltip(DependencyObject obj)
        {
            return (string)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, string value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        // Using a DependencyProperty as the backing store for AutoTooltip.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutoTooltipProperty =
            DependencyProperty.RegisterAttached("AutoTooltip",
            typeof(string),
            typeof(TextBlockUtils),
            new FrameworkPropertyMetadata(string.Empty, OnAutoTooltipPropertyChanged));
        #endregion

        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
                return;
            // Any non-null value enables the behaviour, including an explicitly set empty string;
            // only null detaches it.
            if (GetAutoTooltip(d) != null)
            {
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                // Before layout ActualWidth is still 0, so this first pass can attach a tooltip
                // that the Loaded handler later re-evaluates.
                ComputeAutoTooltip(textBlock);
                textBlock.Loaded += TextBlock_Loaded;
                textBlock.SizeChanged += TextBlock_SizeChanged;
            }
            else
            {
                textBlock.Loaded -= TextBlock_Loaded;
                textBlock.SizeChanged -= TextBlock_SizeChanged;
            }
        }

        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textblock = sender as TextBlock;
            ComputeAutoTooltip(textblock);
        }

        private static void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            var textblock = sender as TextBlock;
            ComputeAutoTooltip(textblock);
        }

        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            // Calculates the desired size of the control
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Measuring with unbounded space gives the width the whole text needs on one line. For
            // example, text needing 180 units in a block 120 units wide gets the tooltip. The
            // tooltip is cleared once the block is 180 or wider.
            var width = textBlock.DesiredSize.Width;

            // Checks whether the desired width of the control
            // is greater than the actual one
            if (textBlock.ActualWidth < width)
            {
                ToolTipService.SetToolTip(textBlock, textBlock.Text);
            }
            else
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
        }
    }
}
