namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// The proxy credentials the user entered, shared by the whole program.
    /// </summary>
    public class Proxy
    {
        public static Proxy Instance { get; } = new Proxy();

        public string UserName { get; set; }

        public string PassWord { get; set; }

        public bool ProxyRemember { get; set; }
    }
}
