namespace DocumentDevicePortalLibrary.Model.Device
{
    public enum ModeConnect
    {
        USB,
        Network,
        WSD,
        Other
    }

    /// <summary>
    /// Transport address kind of a port; NONE covers a port with none of these.
    /// </summary>
    public enum PortType
    {
        IPv4,
        IPv6,
        USB,
        NONE,

        // Names the application uses for the same kinds.
        TCP = IPv4,
        IPV6 = IPv6,
        URF = USB,
        OTHER = NONE,
        UNKNOWN = NONE,
        LocalPort = NONE
    }

}
