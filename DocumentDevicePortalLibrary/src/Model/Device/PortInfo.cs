namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// The port a logical device is reached through: its type and its address.
    /// </summary>
    public class PortInfo
    {
        #region Properties

        public PortType Porttype { get; set; }

        public string IPv4Address { get; set; }

        public string IPv6Address { get; set; }

        public string USBPort { get; set; }

        public string PortStr { get; set; }

        #endregion

        #region Constructor

        public PortInfo(PortType type, string ipv4, string ipv6, string usbPort)
            : this(type, ipv4, ipv6, usbPort, string.Empty)
        {
        }

        public PortInfo(PortType type, string ipv4, string ipv6, string usbPort, string portStr)
        {
            this.Porttype = type;
            this.IPv4Address = ipv4 ?? string.Empty;
            this.IPv6Address = ipv6 ?? string.Empty;
            this.USBPort = usbPort ?? string.Empty;
            this.PortStr = portStr ?? string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Two ports are the same when their types match and so does the address of that type;
        /// ports of another type compare their port names.
        /// </summary>
        public bool EqualsPort(PortInfo input)
        {
            if (input == null || input.Porttype != this.Porttype)
            {
                return false;
            }
            return string.Equals(this.ToString(), input.ToString(), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The address of the port: IP address, USB port or port name.
        /// </summary>
        public override string ToString()
        {
            switch (this.Porttype)
            {
                case PortType.IPv4:
                    return this.IPv4Address;
                case PortType.IPv6:
                    return this.IPv6Address;
                case PortType.USB:
                    return this.USBPort;
                default:
                    return this.PortStr;
            }
        }

        #endregion
    }
}
