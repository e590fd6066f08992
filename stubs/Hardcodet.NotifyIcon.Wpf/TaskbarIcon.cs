// Stand-in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon (not served by NuGet here). The icon in the
// taskbar's notification area is a Windows shell feature and is not rebuilt: the element holds its
// icon, tooltip, double-click command and context menu for it. A balloon tip is shown as a small
// popup in the lower right corner of the work area; clicking it raises TrayBalloonTipClicked.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// The application's notification-area icon and its balloon tips.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        #region Fields

        private const double BalloonWidth = 320;
        private static readonly TimeSpan BalloonTimeout = TimeSpan.FromSeconds(10);

        private Popup m_Balloon;
        private DispatcherTimer m_BalloonTimer;
        private bool m_IsDisposed;

        #endregion

        #region Dependency properties and events

        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(
            nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon), new PropertyMetadata(null));

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText), typeof(string), typeof(TaskbarIcon), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        public static readonly RoutedEvent TrayBalloonTipClickedEvent = EventManager.RegisterRoutedEvent(
            nameof(TrayBalloonTipClicked), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>
        /// The icon shown in the notification area.
        /// </summary>
        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        /// <summary>
        /// The text shown when the mouse rests on the icon.
        /// </summary>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        /// <summary>
        /// The command run when the user double-clicks the icon in the notification area.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// Raised when the user clicks a balloon tip.
        /// </summary>
        public event RoutedEventHandler TrayBalloonTipClicked
        {
            add { AddHandler(TrayBalloonTipClickedEvent, value); }
            remove { RemoveHandler(TrayBalloonTipClickedEvent, value); }
        }

        #endregion

        #region Balloon tip

        /// <summary>
        /// Shows a balloon tip in place of the one shown before. Any thread may call it.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_IsDisposed)
                {
                    return;
                }
                CloseBalloon();

                StackPanel content = new StackPanel();
                content.Children.Add(new TextBlock
                {
                    Text = GetSymbolText(symbol) + " " + title,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.Wrap
                });
                content.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
                Border border = new Border
                {
                    Width = BalloonWidth,
                    Padding = new Thickness(10),
                    Background = SystemColors.InfoBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = content
                };
                border.MouseLeftButtonUp += Balloon_MouseLeftButtonUp;
                border.Measure(new Size(BalloonWidth, double.PositiveInfinity));

                Rect workArea = SystemParameters.WorkArea;
                m_Balloon = new Popup
                {
                    Child = border,
                    Placement = PlacementMode.AbsolutePoint,
                    HorizontalOffset = workArea.Right - BalloonWidth,
                    VerticalOffset = workArea.Bottom - border.DesiredSize.Height,
                    StaysOpen = true,
                    IsOpen = true
                };
                m_BalloonTimer = new DispatcherTimer(BalloonTimeout, DispatcherPriority.Normal, (s, e) => CloseBalloon(), Dispatcher);
            }));
        }

        private static string GetSymbolText(BalloonIcon symbol)
        {
            switch (symbol)
            {
                case BalloonIcon.Error:
                    return "\u2716";
                case BalloonIcon.Warning:
                    return "\u26A0";
                default:
                    return "\u2139";
            }
        }

        private void Balloon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseBalloon();
            RaiseEvent(new RoutedEventArgs(TrayBalloonTipClickedEvent, this));
        }

        private void CloseBalloon()
        {
            if (m_BalloonTimer != null)
            {
                m_BalloonTimer.Stop();
                m_BalloonTimer = null;
            }
            if (m_Balloon != null)
            {
                m_Balloon.IsOpen = false;
                m_Balloon = null;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Closes the balloon tip; no balloon is shown afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispatcher.Invoke(() =>
            {
                m_IsDisposed = true;
                CloseBalloon();
            });
        }

        #endregion
    }
}
