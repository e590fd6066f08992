namespace PrintScanHub.Controller.Device
{
    /// <summary>
    /// One object read by an SNMP walk: its OID (dotted), its value as text and its row index (the
    /// last arc of the OID).
    /// </summary>
    public class PrinterOid
    {
        public string oid { get; set; }
        public string value { get; set; }
        public string index { get; set; }
    }
}
