using System;
using System.Windows;
using System.Windows.Controls;

namespace PrintScanHub.View.UserControls
{
    /// <summary>
    /// Interaction logic for PreviousButton.xaml
    /// </summary>
    public partial class PreviousButton : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed back button; earlier instances are not tracked.
        /// </summary>
        public static PreviousButton ButtonBack = null;

        public delegate void ActionBack(object sender, EventArgs e);

        /// <summary>
        /// Static event shared by every page; each page must unsubscribe when it leaves, or the
        /// button keeps it alive and runs its handler again.
        /// </summary>
        public static event ActionBack EventActionBack;

        /// <summary>
        /// Constructor, define command for button back
        /// </summary>
        public PreviousButton()
        {
            InitializeComponent();
            ButtonBack = this;

            if (Constants.IsSupportRTL)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
        }
       
        /// <summary>
        /// Set action for back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            if (EventActionBack != null)
            {
                // Handlers receive null sender and arguments and must not rely on them.
                EventActionBack(null, null);
            }
        }
    }
}
