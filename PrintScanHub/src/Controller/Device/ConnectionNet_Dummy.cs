/*
 * Defines the base class for network connections and an implementation whose device queries are
 * answered by DummyMethod. The base gives each connection object its own IdentificationCtrl, but
 * that controller's data list is static and therefore shared. Identification, list-status and
 * job-list calls are serialized on a per-instance lock, while GetPrinterStatus and GetLocalize run
 * without it.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using NetAccessLibrary;
using System.Text;
namespace PrintScanHub.Controller.Device
{
    public abstract class ConnectionNetBase : IConnection
    {
        /// <summary>
        /// Virtual so a subclass can supply a different identification store; the base returns the
        /// controller created along with the object.
        /// </summary>
        public virtual IIdentification IIdentification
        {
            get
            {
                return _identifi; 
            }
        }

        private IIdentification _identifi = new IdentificationCtrl();

        public abstract bool CheckSupportPrinter(string NameOS);
        public abstract DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identficatio);
        public abstract bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev);
        public abstract string GetLocalize(string Uid);
        public abstract bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail);
        public abstract bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList);
    }

    public class ConnectionNet_Dummy : ConnectionNetBase

    {
        public override bool CheckSupportPrinter(string NameOS)
        {
            return true;
        }

        /// <summary>
        /// Returns Errors when either argument is null. Otherwise DummyMethod fills the
        /// identification and supplies the result.
        /// </summary>
        public override DEVICECONNECTIONRESULT GetDeviceIdentification(LogicalDevice dev, ref IdentificationInfo identfication)
        {
            lock (objLock)
            {
                if (null == identfication || null == dev)
                {
                    return DEVICECONNECTIONRESULT.Errors;
                }
                else
                {
                    return DummyMethod.GetIentificationInfo(ref identfication, dev);
                }
            }
        }
        /// <summary>
        /// Passes the device name and the port's string form to DummyMethod, and reports true
        /// whatever that call does.
        /// </summary>
        public override bool GetListStatus(ref PrinterSetting printer, LogicalDevice dev)
        {
            lock (objLock)
            {
                DummyMethod.GetListStatus(ref printer, dev.Name, dev.Portinfo.ToString());
                return true;
            }
        }

        /// <summary>
        /// Looks the key up in the application resources for Resources.Culture.
        /// ResourceManager.GetString gives null for an unknown key.
        /// </summary>
        public override string GetLocalize(string Uid)
        {
            return Properties.Resources.ResourceManager.GetString(Uid, Properties.Resources.Culture);
        }

        /// <summary>
        /// Status is cleared before the port check. A call with a missing port or name therefore
        /// returns false and leaves Status empty rather than stale.
        /// </summary>
        public override bool GetPrinterStatus(ref PrinterSetting printer, LogicalDevice dev, bool detail)
        {
            if (null == printer || null == dev)
            {
                return false;
            }
            else
            {
                printer.Status = string.Empty;
            }
            if (null == dev.Portinfo || string.IsNullOrEmpty(dev.Portinfo.ToString()) || string.IsNullOrEmpty(dev.Name))
                return false;

            DummyMethod.GetStatus(ref printer, dev.Name, dev.Portinfo.ToString());
            return true;
        }
        /// <summary>
        /// Only the port and the two job lists reach DummyMethod; logicalDevices is not forwarded.
        /// Null job lists and any exception both give false.
        /// </summary>
        public override bool UpdateJobList(PortInfo Port, List<LogicalDevice> logicalDevices, List<PrintJob> TargetJobList, List<PrintJob> StatusChangedJobList)
        {
            lock (objLock)
            {
                try
                {
                    if (null == TargetJobList || null == StatusChangedJobList)
                    {
                        return false;
                    }
                    return DummyMethod.UpdateJobList_Dummy(Port, TargetJobList, StatusChangedJobList);
                }
                catch (Exception e)
                {
                    Logger.WriteError(e);
                    return false;
                }
            }
        }

        
        /// <summary>
        /// Per instance, so two connection objects never block each other.
        /// </summary>
        readonly object objLock = new object();
        
    }
}
