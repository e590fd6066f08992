/*
 * Builds the cloud-service link for each URLKIND as a CloudURLInfo that pairs a URL with a
 * localized label. The URL is the OEM cloud base plus a per-kind path, except for password reset,
 * which has its own OEM URL.
 */
using DocumentDevicePortalLibrary.ViewModel.CloudAccess;
using PrintScanHub.OEM;
using PrintScanHub.Properties;

namespace PrintScanHub.Controller.CloudAccess
{
    class URLFactory
    {
        public enum URLKIND
        {
            SignUpNew,
            SignUp,
            PasswordReset,
            SetupCloud,
        }

        public static CloudURLInfo MakeURLInfo(URLKIND kind) 
        {
            return new CloudURLInfo(MakeURL(kind), GetDisplayName(kind));
        }

        private static string GetDisplayName(URLKIND kind)
        {
            switch (kind)
            {
                case URLKIND.SignUpNew: return Resources.UID_LOGIN_SIGNUP_NEW;
                case URLKIND.SignUp: return Resources.UID_LOGIN_CLOUD_SERVICE_PROCEDUCE;
                case URLKIND.PasswordReset: return Resources.UID_LOGIN_FORGOT_PASSWORD;
                case URLKIND.SetupCloud: return Resources.UID_LOGING_SETUP_CLOUD;
            }
            // Reached only for values outside the four named members, which gives a null label.
            return null;
        }

        private static string MakeURL(URLKIND kind)
        {
            if (kind == URLKIND.PasswordReset) return OEMString.URL_PASSWORDRESET;
            // For SetupCloud, GetSubURL returns null and string concatenation treats it as empty,
            // so the link is the bare base URL.
            return GetBaseURL() + GetSubURL(kind);
        }

        private static string GetBaseURL()
        {
            return OEMString.URL_CLOUD;
        }

        private static string GetSubURL(URLKIND kind)
        {
            switch (kind)
            {
                case URLKIND.SignUpNew: return Constants.URL_SUB_SIGNUPNEW;
                case URLKIND.SignUp: return Constants.URL_SUB_SIGNUP;
            }

            return null;
        }
    }
}
