namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// Only IMPORTANCE_A is meant to be shown to the user; NONE marks no importance level.
    /// </summary>
    public enum APP_NOTIFYSTATUS_IMPORTANCE
    {
        /// <summary>
        /// Important A state(display the user)
        /// </summary>
        IMPORTANCE_A
        /// <summary>
        /// Important B state (Not displayed to the user)
        /// </summary>
        , IMPORTANCE_BC ,
        NONE,
        FALSE = IMPORTANCE_A,
        TRUE = IMPORTANCE_BC

    }
}
