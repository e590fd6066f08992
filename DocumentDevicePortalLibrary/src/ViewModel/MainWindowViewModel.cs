using DocumentDevicePortalLibrary.Common;

namespace DocumentDevicePortalLibrary.ViewModel
{
    /// <summary>
    /// The main window: its title, the title bar's colour and whether the window takes input.
    /// </summary>
    public class MainWindowViewModel : PropertyChangedBase
    {
        #region Fields

        private string m_Title;
        private bool m_IsEnableImportantNotice;
        /// <summary>
        /// This starts true. IsEnableImportantNotice starts false, and Foreground and mainPageVM
        /// start null.
        /// </summary>
        private bool m_IsEnableMain = true;
        private string m_Foreground;
        private MainPageViewModel m_MainPageVM;

        #endregion

        #region Properties

        public string Title
        {
            get { return m_Title; }
            set
            {
                m_Title = value;
                OnPropertyChanged("Title");
            }
        }

        public bool IsEnableImportantNotice
        {
            get { return m_IsEnableImportantNotice; }
            set
            {
                m_IsEnableImportantNotice = value;
                OnPropertyChanged("IsEnableImportantNotice");
            }
        }

        public bool IsEnableMain
        {
            get { return m_IsEnableMain; }
            set
            {
                m_IsEnableMain = value;
                OnPropertyChanged("IsEnableMain");
            }
        }

        /// <summary>
        /// The title bar's text colour (a colour text such as "#FFFFFF").
        /// </summary>
        public string Foreground
        {
            get { return m_Foreground; }
            set
            {
                m_Foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        /// <summary>
        /// The notification string matches the lower-case property name exactly, so a rename must
        /// change both.
        /// </summary>
        public MainPageViewModel mainPageVM
        {
            get { return m_MainPageVM; }
            set
            {
                m_MainPageVM = value;
                OnPropertyChanged("mainPageVM");
            }
        }

        #endregion

        public MainWindowViewModel(string title, Visibility titleVisibility)
        {
            // The title goes through the property, so PropertyChanged is raised during
            // construction.
            this.Title = title;
        }
    }
}
