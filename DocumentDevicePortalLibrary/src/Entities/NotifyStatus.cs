namespace DocumentDevicePortalLibrary.Entities
{
    /// <summary>
    /// NEEDCHECK marks an entry for checking; NONE means nothing is pending.
    /// </summary>
    public enum NotifyStatus
    {
        NONE = 0, // nothing
        NEEDCHECK = 1, // need to checked
        IN_USED = NEEDCHECK,
    }
}
