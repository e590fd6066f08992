// Stand-in for MahApps.Metro 1.x's NumericUpDown (not served by NuGet here): a number box with up
// and down buttons. Value is empty (null) or a number kept between Minimum and Maximum. Its look is
// in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A text box for a number, with buttons that add or take away 1.
    /// </summary>
    [TemplatePart(Name = PART_Up, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_Down, Type = typeof(ButtonBase))]
    public class NumericUpDown : Control
    {
        #region Fields

        private const string PART_Up = "PART_Up";
        private const string PART_Down = "PART_Down";
        private const double Interval = 1;

        private ButtonBase m_UpButton;
        private ButtonBase m_DownButton;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        /// <summary>
        /// The number shown; null while the box is empty.
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The smallest number that Value takes.
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// The largest number that Value takes.
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        #endregion

        #region Constructor

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        #endregion

        #region Methods

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            double? value = (double?)baseValue;
            if (value == null)
            {
                return null;
            }
            NumericUpDown numeric = (NumericUpDown)d;
            if (value.Value < numeric.Minimum)
            {
                return numeric.Minimum;
            }
            if (value.Value > numeric.Maximum)
            {
                return numeric.Maximum;
            }
            return value;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        public override void OnApplyTemplate()
        {
            if (m_UpButton != null)
            {
                m_UpButton.Click -= UpButton_Click;
            }
            if (m_DownButton != null)
            {
                m_DownButton.Click -= DownButton_Click;
            }
            base.OnApplyTemplate();
            m_UpButton = GetTemplateChild(PART_Up) as ButtonBase;
            m_DownButton = GetTemplateChild(PART_Down) as ButtonBase;
            if (m_UpButton != null)
            {
                m_UpButton.Click += UpButton_Click;
            }
            if (m_DownButton != null)
            {
                m_DownButton.Click += DownButton_Click;
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            Value = (Value ?? 0) + Interval;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Value = (Value ?? 0) - Interval;
        }

        #endregion
    }
}
