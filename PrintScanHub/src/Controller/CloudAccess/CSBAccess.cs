/*
 * Sets the CSB user and password overrides of BaseCloudAccess to fixed constants; all other
 * behavior is inherited.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.CloudService;

namespace PrintScanHub.Controller.CloudAccess
{
    public class CSBAccess : BaseCloudAccess
    {
        protected override string User { get; set; } = Constants.VALUE_DUMMY_CSB_USER;
        protected override string Pass { get; set; } = Constants.VALUE_DUMMY_CSB_PASS;
    }
}
