namespace DocumentDevicePortalLibrary.Model.Device
{
    /// <summary>
    /// Device's status.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Device is offline.
        /// </summary>
        Offline,

        /// <summary>
        /// Device is ready.
        /// </summary>
        Ready,

        /// <summary>
        /// Device is in sleep mode.
        /// </summary>
        Sleep,

        /// <summary>
        /// Device is out of paper.
        /// </summary>
        NoPaper,

        /// <summary>
        /// Device is low paper.
        /// </summary>
        LowPaper,

        /// <summary>
        /// Device's cover is opened.
        /// </summary>
        CoverOpen,

        /// <summary>
        /// Device is no toner.
        /// </summary>
        NoToner,

        /// <summary>
        /// Device is low toner.
        /// </summary>
        LowToner,

        /// <summary>
        /// Device is jammed.
        /// </summary>
        jammed,

        /// <summary>
        /// Device is warm up.
        /// </summary>
        WarmUp
    }
}
