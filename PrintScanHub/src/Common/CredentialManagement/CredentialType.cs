namespace PrintScanHub.Common.CredentialManagement
{
    /// <summary>
    /// Credential types of the Windows Credential Manager (the Win32 CRED_TYPE values).
    /// </summary>
    public enum CredentialType : uint
    {
        Generic = 1
    }
}
