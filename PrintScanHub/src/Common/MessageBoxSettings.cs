using PrintScanHub.Enum;
using System.Windows;

namespace PrintScanHub.Common
{
    /// <summary>
    /// What a MessageBoxEx shows. The box is shown only when ParentWindow is set.
    /// </summary>
    public class MessageBoxSettings
    {
        public MSG_TYPE MessageType { get; set; }
        public MSG_HEADER MessageHeader { get; set; }
        public string MessageContent { get; set; }

        /// <summary>
        /// The header text when MessageHeader is CUSTOM.
        /// </summary>
        public string CustomHeader { get; set; }

        /// <summary>
        /// The processing animation beside the message.
        /// </summary>
        public Visibility ShowProcessing { get; set; }

        /// <summary>
        /// The header's icon.
        /// </summary>
        public Visibility ShowIconSource { get; set; }

        public Window ParentWindow { get; set; }

        /// <summary>
        /// Shows a progress bar under the message.
        /// </summary>
        public bool isShowProgressBar { get; set; }
    }
}
