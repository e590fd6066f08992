/*
 * Lists three boot modes with explicit values starting at zero.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public enum AppStatus
    {
        NormalBoot = 0,
        ScanSettingBoot = 1,
        ParameterBoot = 2,
    }
}
