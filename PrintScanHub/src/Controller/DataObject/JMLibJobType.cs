namespace PrintScanHub.Controller.DataObject
{
    /// <summary>
    /// Kind of a job in a JMLib job-info record (the numbers that JMLIBIF_GetJobInfo gives).
    /// </summary>
    public enum JMLibJobType
    {
        JMLibJobType_Print = 0,
        JMLibJobType_SecurePrint,
        JMLibJobType_SampleSet,
        JMLibJobType_Fax,
        JMLibJobType_DelayedFax,
        JMLibJobType_InetFax,
    }
}
