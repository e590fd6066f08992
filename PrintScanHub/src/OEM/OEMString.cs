using System;
using System.Windows;

namespace PrintScanHub.OEM
{
    /// <summary>
    /// The const fields are copied into calling assemblies at compile time. The static fields are
    /// read at run time, so only the latter reflect a rebuild of this assembly alone.
    /// </summary>
    public static class OEMString
    {
        //File Move
        public const string ADDRESSO = "fbzarl32.dll";//please use result file name of the Japan project

        /// <summary>
        /// The "2" variants below are swapped in for these fields for the other discovery region,
        /// so each pair must stay consistent: the manufacturer field goes with its matching
        /// discovery DLL name.
        /// </summary>
        public const string DEVICE_MANUFACTURER = "DRAVONOR";//this is a field for Japanese device discovery

        public const string DDMIfName = "ffzddmif2.dll";//this is dll for Japanese device discovery

        //File Replace

        public const string DEVICE_MANUFACTURER2 = "TALVITEC";//this is a field for US device discovery (to replace with DEVICE_MANUFACTURER)

        /// <summary>
        /// Pairs with DEVICE_MANUFACTURER2. Replacing only one of the two leaves discovery loading
        /// a DLL that does not match the manufacturer field.
        /// </summary>
        public const string DDMIfName2 = "fxzddmif2.dll";//this is dll for US device discovery (to replace with DDMIfName)

        //String Replace

        /// <summary>
        /// App Settings
        /// </summary>
        public static readonly int APP_SETTINGS_VALUE_ACCESSSERVICE_CSH = 1;
        // CSH ID Auth
        /// <summary>
        /// 【SSL通信】CSH接続用URL
        /// </summary>
        public static readonly string URL_CLOUD = @"https://cloudservicehub.vendor.example";
        // Password Reset
        /// <summary>
        /// パスワードリセットアクセスURL
        /// </summary>
        public static readonly string URL_PASSWORDRESET = @"https://direct.vendor.example/ap2/resetpassword/apply_form";
        /// <summary>
        /// 認証アカウントURL。 Not readonly, so that it can be pointed at another account server
        /// (AUTHENTICATE_REDIRECT_URI keeps the text it was built from).
        /// </summary>
        public static string URL_CLOUD_CERTIFICATION = @"https://account.vendor.example";

        /// <summary>
        /// 【Account URL】認証リダイレクトURL(UI)
        /// </summary>
        public static readonly string AUTHENTICATE_REDIRECT_URI = URL_CLOUD_CERTIFICATION + @"/authorize.json";

        // Redirect DCFA
        /// <summary>
        /// DCFA-Standard-Moduleの外部公開メソッドが定義されているクラスのネームスペースとクラス名FullPath
        /// </summary>
        public static readonly string DCFAModuleDefine = "TalviTec.DCFA.DcfaClass";

        /// <summary>
        /// These fields are not readonly, so code can reassign them at run time. Values already
        /// derived from them elsewhere keep the old text.
        /// </summary>
        public static string BRD_COMPANY_NAME = "DRAVONOR";
        public static string BRD_APPDATA_PATH = "DRAVONOR";

        /// <summary>
        /// Kept in registry-style brace format. Callers compare or write it as text, so the braces
        /// and casing are part of the value.
        /// </summary>
        public static readonly string GUID = @"{2689889C-5D83-42BD-8528-71EC294B1B1B}";

        public static readonly string VALUE_VENDOR_D = "DRAVONOR";

        public static string BRD_COMPANY_NAME2 = "TalviTec";

        public static readonly string GUID2 = @"{9869DFE5-519A-4578-A3FE-62DCE8F4200A}";

        public static string MANUFACTURER_FX = "TalviTec Co., Ltd.";

        public static readonly string DEVICEID = "PRINTSCANHUB";

        public static string STYLE_OEM_PATH = "CYDANIX";
        public static string IMAGES_OEM_PATH = "CYDANIX";

        //ICON
        public static string App_icon = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/application_icon.ico";
        /// <summary>
        /// The tray animation uses four frames each for processing and pending. Adding a frame
        /// needs a matching field and an image with the same numbering.
        /// </summary>
        public static readonly string ICON_TRAY_NORMAL = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/0_tray.ico";
        public static readonly string ICON_TRAY_NOTIFY = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/0_tray_nortify.ico";
        public static readonly string ICON_TRAY_PROCESSING_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_1.ico";
        public static readonly string ICON_TRAY_PROCESSING_2 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_2.ico";
        public static readonly string ICON_TRAY_PROCESSING_3 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_3.ico";
        public static readonly string ICON_TRAY_PROCESSING_4 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_4.ico";
        public static readonly string ICON_TRAY_PENDING_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_nortify_1.ico";
        public static readonly string ICON_TRAY_PENDING_2 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_nortify_2.ico";
        public static readonly string ICON_TRAY_PENDING_3 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_nortify_3.ico";
        public static readonly string ICON_TRAY_PENDING_4 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/9_tray_nortify_4.ico";
        public static readonly string ICON_TRAY_IMPORTANCE_A = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/0_tray_nortify_a.ico";
        public static readonly string ICON_TRAY_IMPORTANCE_BC = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/0_tray_nortify_bc.ico";

        // common icon
        public static string ICON_LOGIN_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/login_16_1.png";
        /// <summary>
        /// These icon paths are not readonly, unlike most of the others, so they can be repointed
        /// at run time without rebuilding the other paths.
        /// </summary>
        public static string ICON_OUT_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/logged_in_16_1.png";
        public static string ICON_SCAN_FUNC = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_noimage2.png";
        public static string ICON_SCAN_FUNC_60x60 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_noimage2_60x60.png";
        public static readonly string ICON_FOLDERNORMAL = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/folder_24_1.png";
        public static readonly string ICON_FOLDERHOVER = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/folder_24_2.png";
        public static readonly string ICON_FOLDERDISABLE = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/folder_24_4.png";
        public static readonly string ICON_FILENORMAL = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/file_24_1.png";
        public static readonly string ICON_FILEHOVER = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/file_24_2.png";
        public static readonly string ICON_FILEDISABLE = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/file_24_4.png";

        // Message icon
        public static readonly string ICON_MESSAGE_INFO = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/icon_information.png";
        public static readonly string ICON_MESSAGE_WARNING = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/Icon_warning.png";
        public static readonly string ICON_MESSAGE_ERROR = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/icon_error.png";

        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have status type DeviceType.Alert
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_24_1.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have status type DeviceType.Notification
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_2 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_24_2.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have status type DeviceType.NotNotify
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_3 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_24_4.png";

        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have status type DeviceType.AuthErr
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_A_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_a_24_1.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have Unavailable status
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_A_2 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_a_24_2.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have Available status
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_A_3 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_a_24_4.png";

        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have status type FromC
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_BC_1 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_bc_24_1.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have Unavailable status
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_BC_2 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_bc_24_2.png";
        /// <summary>
        /// The device icons on the bottom of device list window.
        /// Icon of devices that have Available status
        /// </summary>
        public static readonly string ICON_DEVICE_NOTIFY_BC_3 = @"pack://application:,,,/Assets/Images/" + IMAGES_OEM_PATH + @"/device_nortify_bc_24_4.png";
    }

    /// <summary>
    /// Merges the brand's dictionaries into the application resources. When keys are duplicated, a
    /// dictionary merged later wins over one merged earlier.
    /// </summary>
    public static class SwitchResources
    {
        /// <summary>
        /// Loads the content of dictionary to main dictionary
        /// </summary>
        public static void SwitchResourceStyle()
        {
            //load app style
            ResourceDictionary Colour = new ResourceDictionary();
            // Each call adds four more dictionaries without removing any earlier ones. Calling
            // this repeatedly therefore stacks duplicate lookups. It needs Application.Current to
            // exist and must run on the UI thread.
            Colour.Source = new System.Uri(SwitchResources.Style, System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(Colour);

            //load image source
            ResourceDictionary ImageResource = new ResourceDictionary();
            ImageResource.Source = new System.Uri(SwitchResources.ImageSource, System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(ImageResource);

            //load Font And Color High Contrast Normal local settings
            ResourceDictionary ColorHightContrastNormal = new ResourceDictionary();
            // Loaded after the common style so that the brand's fonts and colours override any
            // same-named keys in Style.xaml. Swapping this order would let the common values win.
            ColorHightContrastNormal.Source = new System.Uri(SwitchResources.NORMAL_STYLE, System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(ColorHightContrastNormal);

            //load Templete Local Settings
            ResourceDictionary Templete = new ResourceDictionary();
            // Merged last, so its keys override all three dictionaries above.
            Templete.Source = new System.Uri(SwitchResources.TitleTemplete, System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(Templete);
        }

        //local Style Settings
        public static string Style = @"/PrintScanHub;component/Assets/Style/Common/Style.xaml";
        public static string TitleTemplete = @"/PrintScanHub;component/Assets/Style/Common/TitleTemplete.xaml";
        public static string HIGHTCONTRAST_STYLE_BLACK = @"/PrintScanHub;component/Assets/Style/Common/FontsAndColorHightContrast_Black.xaml";
        /// <summary>
        /// Built from OEMString.STYLE_OEM_PATH when SwitchResources is first used. Changing
        /// STYLE_OEM_PATH after that point does not affect these two paths.
        /// </summary>
        public static string NORMAL_STYLE = @"/PrintScanHub;component/Assets/Style/" + OEMString.STYLE_OEM_PATH + @"/FontsAndColor.xaml";
        public static string ImageSource = @"/PrintScanHub;component/Assets/Style/" + OEMString.STYLE_OEM_PATH + @"/ImagesDictionary.xaml";
    }
}
