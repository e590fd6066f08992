/*
 * Enumerates job kinds with values 0 to 18; several names are aliases that share an existing
 * value.
 */
namespace DocumentDevicePortalLibrary.Entities
{
    public enum JobKind
    {
        Print = 0,
        SecurePrint = 1,
        PrivatePrint = 2,
        Fax = 3,
        SamplePrint = 4,
        ConfidentialBox = 5,
        UnknownJob = 6,
        TimeAssignedPrint = 7,
        PublicSavedJobReception = 8,
        PrivateSavedJobReception = 9,
        PersonalReception = 10,

        // Names the application uses; the unknown kinds share UnknownJob.
        Unknown = UnknownJob,
        /// <summary>
        /// These aliases equal UnknownJob, so a switch cannot label both, and ToString on 6 may
        /// yield any of them.
        /// </summary>
        INVALID = UnknownJob,
        none = UnknownJob,
        Scan = 11,
        scan = Scan,
        Copy = 12,
        Proof = 13,
        SetDelayPrint = 14,
        SaveAsFile = 15,
        SaveAsFileForceHold = 16,
        SaveForRetrieve = 17,
        AccessStoredFile = 18,
    }
}
