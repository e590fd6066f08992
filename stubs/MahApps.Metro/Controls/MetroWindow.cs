// Stand-in for MahApps.Metro 1.x's MetroWindow (not served by NuGet here): a WPF Window with the
// title-bar and close-button properties that the app's windows set, and the overlay that covers the
// window while a dialog is up. The app's own window templates draw the title bar from these values.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A Window with the MahApps title-bar properties and an overlay.
    /// </summary>
    public class MetroWindow : Window
    {
        #region Close command

        /// <summary>
        /// The close button that a window template draws sends SystemCommands.CloseWindowCommand;
        /// the window closes itself on it, as MahApps' own window buttons do.
        /// </summary>
        static MetroWindow()
        {
            CommandManager.RegisterClassCommandBinding(typeof(MetroWindow), new CommandBinding(SystemCommands.CloseWindowCommand,
                (sender, e) => ((Window)sender).Close()));
        }

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty IsCloseButtonEnabledProperty = DependencyProperty.Register(
            nameof(IsCloseButtonEnabled), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty TitlebarHeightProperty = DependencyProperty.Register(
            nameof(TitlebarHeight), typeof(int), typeof(MetroWindow), new PropertyMetadata(30));

        public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register(
            nameof(TitleTemplate), typeof(DataTemplate), typeof(MetroWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty WindowTransitionsEnabledProperty = DependencyProperty.Register(
            nameof(WindowTransitionsEnabled), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        /// <summary>
        /// Whether the title bar's close button can be pressed.
        /// </summary>
        public bool IsCloseButtonEnabled
        {
            get { return (bool)GetValue(IsCloseButtonEnabledProperty); }
            set { SetValue(IsCloseButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Height of the title bar in device-independent pixels.
        /// </summary>
        public int TitlebarHeight
        {
            get { return (int)GetValue(TitlebarHeightProperty); }
            set { SetValue(TitlebarHeightProperty, value); }
        }

        /// <summary>
        /// Template that presents the window's Title in the title bar.
        /// </summary>
        public DataTemplate TitleTemplate
        {
            get { return (DataTemplate)GetValue(TitleTemplateProperty); }
            set { SetValue(TitleTemplateProperty, value); }
        }

        /// <summary>
        /// Whether the window's content is animated when it appears.
        /// </summary>
        public bool WindowTransitionsEnabled
        {
            get { return (bool)GetValue(WindowTransitionsEnabledProperty); }
            set { SetValue(WindowTransitionsEnabledProperty, value); }
        }

        #endregion

        #region Overlay

        private OverlayAdorner m_Overlay;
        private bool m_IsOverlayVisible;

        /// <summary>
        /// Covers the window's content with the overlay, which also takes its mouse input.
        /// </summary>
        public Task ShowOverlayAsync()
        {
            if (!m_IsOverlayVisible)
            {
                m_IsOverlayVisible = true;
                UIElement content = Content as UIElement;
                AdornerLayer layer = content != null ? AdornerLayer.GetAdornerLayer(content) : null;
                if (layer != null)
                {
                    m_Overlay = new OverlayAdorner(content);
                    layer.Add(m_Overlay);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the overlay again.
        /// </summary>
        public Task HideOverlayAsync()
        {
            if (m_Overlay != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(m_Overlay.AdornedElement);
                if (layer != null)
                {
                    layer.Remove(m_Overlay);
                }
                m_Overlay = null;
            }
            m_IsOverlayVisible = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// True between ShowOverlayAsync and HideOverlayAsync.
        /// </summary>
        public bool IsOverlayVisible()
        {
            return m_IsOverlayVisible;
        }

        #endregion
    }
}
