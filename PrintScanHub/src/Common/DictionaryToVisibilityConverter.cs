/*
 * Decides whether an element bound to a device-info dictionary is shown. It hides the element when
 * nothing is bound, or when the DISPLAY entry is a status record whose status text is null or
 * empty. A missing DISPLAY key or an entry of another DeviceInfo type leaves the element visible.
 */
using DocumentDevicePortalLibrary.Model.Device;
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace PrintScanHub.Common
{
    class DictionaryToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Visibility visibility = Visibility.Visible;
                if (value != null)
                {
                    // A value of any other type throws here, and the catch returns DoNothing so
                    // the binding keeps its current value.
                    var loDict = (System.Collections.Generic.Dictionary<PhysicalDevice.DEVINFO_TYPE, DeviceInfo>)value;
                    if (loDict.ContainsKey(PhysicalDevice.DEVINFO_TYPE.DISPLAY))
                    {
                        // The `as` cast gives null for other DeviceInfo subtypes, which keeps the
                        // default Visible.
                        var loDeviceInfo = loDict[PhysicalDevice.DEVINFO_TYPE.DISPLAY] as DeviceInfo_Status;
                        if (loDeviceInfo != null && (loDeviceInfo.DeviceStatus == null || loDeviceInfo.DeviceStatus == string.Empty))
                        {
                            visibility = Visibility.Collapsed;
                        }
                    }

                }
                else
                {
                    // With no dictionary bound there is no status to show, so the element is
                    // hidden.
                    visibility = Visibility.Collapsed;
                }
                return visibility;
            }
            catch
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
