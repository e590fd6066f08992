using DocumentDevicePortalLibrary.Entities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrintScanHub.Common
{
    /// <summary>
    /// Gives the text of a job's detail status (PrintJobStatusDetail) as the tray balloons show it;
    /// a status without a text of its own gives the unknown text.
    /// </summary>
    public class JobStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type, including a plain int, gives the unknown text.
            if (!(value is PrintJobStatusDetail))
            {
                return Properties.Resources.UID_JOB_STATUS_UNKNOWN;
            }
            switch ((PrintJobStatusDetail)value)
            {
                case PrintJobStatusDetail.PROCESSING:
                    return Properties.Resources.UID_JOB_STATUS_RUNNING;
                case PrintJobStatusDetail.SUCCEEDED:
                    return Properties.Resources.UID_JOB_STATUS_SUCCESSFUL;
                case PrintJobStatusDetail.FORCEDEND:
                    return Properties.Resources.UID_JOB_STATUS_FORCED_TERMINATION;
                case PrintJobStatusDetail.ERROR:
                    return Properties.Resources.UID_JOB_STATUS_ABNORMAL_TERMINATION;
                case PrintJobStatusDetail.WAITING:
                // Received shares the waiting text with WAITING.
                case PrintJobStatusDetail.Received:
                    return Properties.Resources.UID_JOB_STATUS_WAITING;
                // PENDING and both paused states all show as suspended.
                case PrintJobStatusDetail.PENDING:
                case PrintJobStatusDetail.Paused:
                case PrintJobStatusDetail.PausedAttentionNeeded:
                    return Properties.Resources.UID_JOB_STATUS_SUSPENDED;
                // Any other member, or a number with no member, lands here.
                default:
                    return Properties.Resources.UID_JOB_STATUS_UNKNOWN;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For one-way bindings only; a binding that writes back throws.
            throw new NotImplementedException();
        }
    }
}
