using System;
using System.Diagnostics;

namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// Process Device Monitor Event
    /// </summary>
    public class EventPhysicalDeviceArg : EventArgs
    {
        /// <summary>
        /// Contains Physical Device Event 
        /// </summary>
        public PhysicalDevice physicalDevice { get; set; }

        /// <summary>
        /// physicalDevice starts null; handlers should check it before use.
        /// </summary>
        public EventPhysicalDeviceArg()
        {

        }
    }
}
