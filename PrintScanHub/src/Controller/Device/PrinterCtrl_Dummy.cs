/*
 * Print manager whose printers, icons and locations come from DummyMethod and the DummyData
 * singleton rather than the system. Both connection properties create their concrete connection on
 * first read, so a caller can inject its own by setting them beforehand. Lookups walk every
 * printer of every entry in DummyData.Instance.ListDummyDevice.
 */
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.Device;
using PrintScanHub.OEM;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using NetAccessLibrary;
using System.Drawing.Printing;
using USBAccessLibrary;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Printing;

namespace PrintScanHub.Controller.Device
{
    public class PrinterCtrl_Dummy : PrintManagerBase
    {

        private IConnection connection_Net;
        /// <summary>
        /// Lazy: the first get creates a ConnectionNet_Dummy, and assigning null makes the next get
        /// create a fresh one.
        /// </summary>
        public override IConnection Connection_Net
        {
            get
            {
                if (null == connection_Net)
                {
                    connection_Net = new ConnectionNet_Dummy();
                }
                return connection_Net;
            }

            set
            {
                connection_Net = value;
            }
        }


        private IConnection connection_Usb;
        /// <summary>
        /// Same lazy pattern, creating a ConnectionUSB_Dummy.
        /// </summary>
        public override IConnection Connection_Usb
        {
            get
            {
                if (null == connection_Usb)
                {
                    connection_Usb = new ConnectionUSB_Dummy();
                }
                return connection_Usb;
            }

            set
            {
                connection_Usb = value;
            }
        }

        public override bool CheckSupportPrinter(string NameOS)
        {
            return true;
        }

        /// <summary>
        /// Starts from an empty list, so callers get an empty list rather than null when
        /// DummyMethod adds nothing.
        /// </summary>
        public override List<LogicalDevice> EnumDevices()
        {
            List<LogicalDevice> enumPrinter = new List<LogicalDevice>();
            DummyMethod.EnumPrinter(ref enumPrinter);
            return enumPrinter;
        }

        /// <summary>
        /// Maps the three known functions to their localized resource text; any other value yields
        /// an empty string.
        /// </summary>
        public override string GetDeviceFunction(DeviceFunction enumDev)
        {
            string function = string.Empty;
            switch (enumDev)
            {
                case DeviceFunction.Scanner:
                    function = Properties.Resources.UID_DEVICE_SCANNER;
                    break;
                case DeviceFunction.Printer:
                    function = Properties.Resources.UID_DEVICE_PRINTER;
                    break;
                case DeviceFunction.MFP:
                    function = Properties.Resources.UID_DEVICE_MFP;
                    break;

                default:
                    break;
            }
            return function;
        }


        /// <summary>
        /// Scanners always get the fixed OEM scan icon. It is frozen so the WPF image becomes
        /// read-only and usable from threads other than the one that created it. For other
        /// functions DummyMethod picks the image, which stays null if it sets none.
        /// </summary>
        public override object GetIcon(List<LogicalDevice> dev, DeviceFunction func)
        {
            BitmapImage image = null;
            if (func == DeviceFunction.Scanner)
            {
                image = new BitmapImage(new Uri(OEMString.ICON_SCAN_FUNC_60x60));
                image.Freeze();
                return image;
            }
            DummyMethod.GetIcon(ref image, dev);

            return image;

        }

        /// <summary>
        /// Collects the IconName of each printer in device-then-printer order, keeping duplicates.
        /// </summary>
        public override List<string> GetListPrinter()
        {
            List<string> listPrinter = new List<string>();

            foreach (var item in DummyData.Instance.ListDummyDevice)
            {
                foreach (var printer in item.ListPrinter)
                {
                    listPrinter.Add(printer.IconName);
                }
            }
            return listPrinter;
        }

        /// <summary>
        /// Returns the location of the first printer whose DriverName equals the device's. No
        /// match, or an exception such as one from a null device, gives an empty string.
        /// </summary>
        public override string GetLocation(LogicalDevice dev)
        {
            string location = string.Empty;

            try
            {
                foreach (var item in DummyData.Instance.ListDummyDevice)
                {
                    foreach (var printer in item.ListPrinter)
                    {
                        if (printer.DriverName == dev.DriverName)
                        {
                            return printer.Location;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
            return location;
        }
    }
}
