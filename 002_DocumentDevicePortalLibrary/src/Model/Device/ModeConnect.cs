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
        NONE
    }

}
