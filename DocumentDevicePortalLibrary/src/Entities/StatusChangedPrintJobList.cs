/*
 * Holds one shared static PhysicalDevice reference, which stays null until something assigns it.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public static class StatusChangedPrintJobList
    {
        public static Model.Device.PhysicalDevice device;
    }
}
