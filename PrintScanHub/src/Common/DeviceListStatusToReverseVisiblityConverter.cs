/*
 * Maps a device-list status to a Visibility for WPF bindings: INIT collapses the target and
 * PROGRESS shows it. Any other status returns the result left in a field by an earlier call, or
 * Visible if there was none.
 */
using DocumentDevicePortalLibrary.Model.Device;
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace PrintScanHub.Common
{
    class DeviceListStatusToReverseVisiblityConverter : IValueConverter
    {
        /// <summary>
        /// Holds the last result between calls; its default is Visible.
        /// </summary>
        Visibility visibility;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((DeviceList_Status)value == DeviceList_Status.INIT)
                {
                    visibility = Visibility.Collapsed;
                }
                else if ((DeviceList_Status)value == DeviceList_Status.PROGRESS)
                {
                    visibility = Visibility.Visible;
                }

                return visibility;
            }
            catch
            {
                // A null or non-DeviceList_Status value fails the unboxing cast, and DoNothing
                // leaves the target's current value unchanged.
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding would throw here.
            throw new NotImplementedException();
        }
    }
}
