/*
 * Provides a FormattedText attached property that rebuilds a Grid's contents each time the
 * property changes. It splits the new text on newlines and puts each line in its own TextBlock
 * styled from the application resources. Each line gets an auto-height row followed by a 7-pixel
 * spacer row. Setting the property on anything other than a Grid has no effect.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

namespace PrintScanHub.Common
{
    public class DisplayDetailEx
    {
        /// <summary>
        /// One static field is shared by every grid and holds only the most recently created block;
        /// each block is added to its grid before the field is reassigned.
        /// </summary>
        static TextBlock tbl;

        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText", typeof(Inline), typeof(DisplayDetailEx), new PropertyMetadata(null, new PropertyChangedCallback(OnFormattedTextChanged)));
        public static Inline GetFormattedText(DependencyObject obj)
        {
            return (Inline)obj.GetValue(FormattedTextProperty);
        }

        public static void SetFormattedText(DependencyObject obj, Inline value)
        {
            obj.SetValue(FormattedTextProperty, value);
        }

        private static void OnFormattedTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // FindResource throws if no "ContentTextblock" resource exists.
            Style textStyle = Application.Current.FindResource("ContentTextblock") as Style;

            Grid stack = o as Grid;
            if (stack == null)
                return;

            if (stack.Children != null)
            {
                // Old rows and children are removed first so repeated changes don't pile up.
                stack.Children.Clear();
            }

            if (stack.RowDefinitions.Count != 0)
            {
                stack.RowDefinitions.Clear();
            }

            // The new value must be a Run or null; any other Inline type fails this cast.
            Run newValue = (Run)e.NewValue;

            int iInt = 0;
            // Null or empty text leaves the grid empty.
            if (newValue !=null && newValue.Text != "")
            {
                // For example, "A\nB" gives two lines, four rows, and text blocks in rows 0 and 2.
                string[] textArray = newValue.Text.Split('\n');
               
                foreach (string text in textArray)
                {

                    stack.RowDefinitions.Add(new RowDefinition
                    {
                        Height = GridLength.Auto
                    });
                    stack.RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(7)
                    });

                    tbl = new TextBlock();
                    tbl.TextWrapping = TextWrapping.WrapWithOverflow;
                    tbl.Style = textStyle;
                    tbl.Text = text;
                    tbl.SetValue(Grid.RowProperty, iInt);
                    stack.Children.Add(tbl);
                    // Steps by two so the next text row skips the spacer row.
                    iInt+=2;
                }
            }
        }
    }
}
