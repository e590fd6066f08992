namespace DocumentDevicePortalLibrary.Model.CloudService
{
    using DocumentDevicePortalLibrary.Entities;

    /// <summary>
    /// Enum contains list sort direction
    /// </summary>
    public enum ListSortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// Values are distinct powers of two, so they can be combined and tested as bit flags.
    /// DATE is the app's name for LASTMODIFIED.
    /// </summary>
    public enum SORT_TYPE { TYPE = 2, NAME = 4, LASTMODIFIED = 8, SIZE =16,LOCATION=32, DATE = LASTMODIFIED}
}
