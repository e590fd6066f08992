/*
 * Supplies fixed printer-model data: a list of driver model names paired with device types, a
 * second model list that is always empty, and a test of whether a dotted object identifier falls
 * under one of a fixed set of prefixes. Both lists are built anew on every call, so each caller
 * gets its own List that it can change without affecting later calls. PrinterModel is the plain
 * name-and-type holder used by both lists.
 */
using System;
using System.Collections.Generic;

namespace PrintScanHub.OEM
{
    /// <summary>
    /// Has only static members and keeps no state between calls.
    /// </summary>
    public class IndividualDeviceModels
    {
        /// <summary>
        /// Returns 20 entries in the order they are added, which callers see as list order; several
        /// entries share a device type, so the type alone does not identify a model.
        /// </summary>
        public static List<PrinterModel> GetTargetPrinterModelList()
        {
            var retVal = new List<PrinterModel>();

            retVal.Add(new PrinterModel("Multi-model Print Driver 2", DocumentDevicePortalLibrary.Model.Device.DeviceType.MultiModel));
            retVal.Add(new PrinterModel("FX DocuPrint CM225/228 fw PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FX DocuPrint CM225/228 fw PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FX DocuPrint CM225/228 fw Fax", DocumentDevicePortalLibrary.Model.Device.DeviceType.Fax));
            retVal.Add(new PrinterModel("FX DocuPrint CM115/118 w", DocumentDevicePortalLibrary.Model.Device.DeviceType.WS));
            retVal.Add(new PrinterModel("FX DocuPrint CM215 fw", DocumentDevicePortalLibrary.Model.Device.DeviceType.WS));
            retVal.Add(new PrinterModel("FX DocuPrint CM215 fw Fax", DocumentDevicePortalLibrary.Model.Device.DeviceType.Fax));
            retVal.Add(new PrinterModel("FX DocuPrint CM405 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FX DocuPrint CM405 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FX DocuPrint M355 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FX DocuPrint M355 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FX DocuPrint M455 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FX DocuPrint M455 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FF Multi-model Print Driver 2", DocumentDevicePortalLibrary.Model.Device.DeviceType.MultiModel));
            retVal.Add(new PrinterModel("FF K519p for DocuPrint CM405 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FF K519t for DocuPrint CM405 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FF K515p for DocuPrint M355 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FF K515t for DocuPrint M355 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));
            retVal.Add(new PrinterModel("FF K522p for DocuPrint M455 df PCL 6", DocumentDevicePortalLibrary.Model.Device.DeviceType.PCL6));
            retVal.Add(new PrinterModel("FF K522t for DocuPrint M455 df PS", DocumentDevicePortalLibrary.Model.Device.DeviceType.PostScript));

            return retVal;
        }


        /// <summary>
        /// Get the list of models that matches the condition.. for M1M1 by Galrevio
        /// </summary>
        /// <returns></returns>
        public static List<PrinterModel> GetM1M1GalrevioModelList()
        {
            // Always returns a new, empty list, so any lookup against it finds no match.
            var retVal = new List<PrinterModel>();

            return retVal;
        }

        /// <summary>
        /// A null or empty OID counts as supported and returns true. Otherwise the result is true
        /// when the OID contains any listed prefix anywhere in the string, not only at its start.
        /// </summary>
        public static bool IsSupportedDetailStatus(string OID)
        {
            // all model supported
            if (string.IsNullOrEmpty(OID))
                return true;

            // Each of the 30 prefixes ends with a dot so that one arc cannot match a longer one.
            // For example, an OID of "1.3.6.1.4.1.297.1.11.93.1.39.1.10.2" contains "…39.1.1" but
            // not "…39.1.1.", so it does not match that entry.
            var OIDstart1xx = new List<string>();
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.19.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.36.22.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.19.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.36.22.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.37.25.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.37.25.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.36.23.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.39.1.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.39.1.3.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.39.2.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.39.2.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.39.1.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.42.18.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.18.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.18.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.17.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.7.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.8.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.11.93.1.32.8.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.3.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.4.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.30.1.1.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.30.1.2.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.30.1.3.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.30.1.4.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.5.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.1.6.");
            OIDstart1xx.Add("1.3.6.1.4.1.297.1.111.101.1.20.2.1.");
            // Stops at the first prefix found by an ordinal substring check, so the order of the
            // list changes only how soon a match is found, not the result.
            foreach (var target in OIDstart1xx)
            {
                if (!string.IsNullOrEmpty(target) && OID.Contains(target))
                    return true;
            }

            // Reached only when the OID is non-empty and contains none of the prefixes.
            return false;
        }
    }

    /// <summary>
    /// A mutable holder; both properties can be reassigned after construction.
    /// </summary>
    public class PrinterModel
    {
        public string ModelName { get; set; }

        public DocumentDevicePortalLibrary.Model.Device.DeviceType Type { get; set; }

        /// <summary>
        /// Stores both values as given, with no checks, so a null or duplicate model name is kept
        /// unchanged.
        /// </summary>
        public PrinterModel(string modelName, DocumentDevicePortalLibrary.Model.Device.DeviceType type)
        {
            this.ModelName = modelName;
            this.Type = type;
        }
    }
}
