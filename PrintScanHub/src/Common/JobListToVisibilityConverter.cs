/*
 * Shows an element only when its bound print-job collection holds at least one job; a null or
 * empty collection collapses it. A value of another type fails the cast, and the binding keeps its
 * current value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;

namespace PrintScanHub.Common
{
    class JobListToVisibilityConverter : IValueConverter
    {
        Visibility visibility;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                ObservableCollection<PrintJob> joblist = (ObservableCollection<PrintJob>)value;
                // A null value passes the reference cast, so it is checked here along with an
                // empty collection.
                if (joblist == null || joblist.Count == 0)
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
            // One-way only; a TwoWay binding would throw here.
            throw new NotImplementedException();
        }
    }
}
