/*
 * Hides an element when the bound device notification status is NOTIFY_SNMPERROR and shows it for
 * any other status.
 */
using DocumentDevicePortalLibrary.Model.Device;
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace PrintScanHub.Common
{
    class NotifyToVisibilityConverter : IValueConverter
    {
        Visibility visibility;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-enum value fails the unboxing cast, and DoNothing leaves the
                // target unchanged.
                if ((DeviceNotifyInfo.DEVICE_NOTIFYSTATUS)value == DeviceNotifyInfo.DEVICE_NOTIFYSTATUS.NOTIFY_SNMPERROR)
                    visibility = Visibility.Collapsed;
                else
                    visibility = Visibility.Visible;
                return visibility;
            }
            catch
            {
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding would throw.
            throw new NotImplementedException();
        }
    }
}
