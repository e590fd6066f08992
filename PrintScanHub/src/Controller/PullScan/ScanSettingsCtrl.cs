/*
 * Reads a scanner's capabilities through NativeMethods and fills a shared ScanSettings object with
 * the colour modes, sources, page-size ranges, resolutions and brightness and contrast ranges it
 * reports. It then keeps the dependent lists in step when the user changes source or resolution.
 * The constructor registers a native message callback and immediately runs GetSettingsFromScanner,
 * which connects to the device, calls each Get* reader in turn, applies the default resolution and
 * disconnects. Each reader asks NativeMethods for a property by a numeric id parsed from
 * ScannerProperty or DeviceScannerProperty, receives a comma-separated reply in a StringBuilder,
 * and parses it into ScanSettings. SourceSelectionChange and ResolutionListChange later rebuild
 * DocumentSizeList and ResolutionList from the ranges and per-source lists gathered during that
 * load, so they rely on it having run first.
 */
using DocumentDevicePortalLibrary.Model.PullScan;
using PrintScanHub.Common;
using PrintScanHub.Controller.DataObject;
using PrintScanHub.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;

namespace PrintScanHub.Controller.PullScan
{
    /// <summary>
    /// Scanning Settings Controller class
    /// </summary>
    public class ScanSettingsCtrl
    {
        /// <summary>
        /// M_ scan value
        /// </summary>
        public ScanSettings m_ScanSetting;

        /// <summary>
        /// M_ scanner property
        /// </summary>
        public ScannerProperty m_ScannerProperty;

        /// <summary>
        /// M_ device scanner property
        /// </summary>
        public DeviceScannerProperty m_DeviceScannerProperty;

        /// <summary>
        /// m_ device unique identifier
        /// </summary>
        private string m_DeviceID = string.Empty;

        /// <summary>
        /// for callback error
        /// </summary>
        private PrintScanHub.Common.NativeMethods.dlGetMessageError callBackGetMessageError;

        /// <summary>
        /// The scan data orginal
        /// </summary>
        private ScanDataOriginal scanDataOrginal = ScanDataOriginal.CreateInstance();

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanSettingsCtrl"/> class.
        /// </summary>
        /// <param name="scanSetting">The scan value.</param>
        /// <param name="DeviceID">The device identifier.</param>
        public ScanSettingsCtrl(ScanSettings scanSetting, String DeviceID)
        {
            // The delegate is kept in a field so the instance handed to GetMessageError stays
            // reachable for as long as this controller does. It is registered before the settings
            // load below, so messages raised during that load reach onCallBackGetMessageError.
            this.callBackGetMessageError = new PrintScanHub.Common.NativeMethods.dlGetMessageError(this.onCallBackGetMessageError);
            PrintScanHub.Common.NativeMethods.GetMessageError(this.callBackGetMessageError);

            // Both property objects supply the numeric property ids, as strings, that the readers
            // parse with int.Parse, so they must exist before GetSettingsFromScanner runs.
            this.m_ScannerProperty = new ScannerProperty();
            this.m_DeviceScannerProperty = new DeviceScannerProperty();
            // The readers write into this ScanSettings instance and add to its collection
            // properties without null checks. Only DocumentSizeList is created when missing, so
            // the other collections must already exist.
            this.m_ScanSetting = scanSetting;
            m_DeviceID = DeviceID;
            // Construction therefore connects to the device and waits until every property has
            // been read. The returned error code is discarded here, so a caller that needs it must
            // call RegetSettingsFromScanner.
            GetSettingsFromScanner();
        }

        /// <summary>
        /// Gets the settings from scanner.
        /// </summary>
        /// <returns></returns>
        private Enum.SCANERRORCODE GetSettingsFromScanner()
        {
            // WIA is the code this method treats as success; the initial value is always replaced
            // by the result of ConnectDevice.
            Enum.SCANERRORCODE returnCode = Enum.SCANERRORCODE.WIA;
            Logger.WriteInfo(LogMessage.LOG_DEVICEID_INFO, m_DeviceID);
            // The readers run only when ConnectDevice returns WIA. Otherwise the method goes
            // straight to disconnecting and returns the connect code as it is.
            returnCode = Common.Utilities.ConnectDevice(m_DeviceID);

            // Every reader below runs even when an earlier one fails, so one unreadable property
            // does not stop the others from being filled. Any failure turns the result into
            // WIA_ERROR_GENERAL_ERROR and logs which group of properties failed.
            if (returnCode == Enum.SCANERRORCODE.WIA)
            {
                if (!GetListColorSupportScanner())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_COLOR_ERROR);
                }

                if (!GetDocumentSizeFromFeeder())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_RANGE_DOCUMENTSIZE_FEEDER_ERROR);
                }

                if (!GetDocumentSizeFromFlatbed())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_RANGE_DOCUMENTSIZE_FLATBED_ERROR);
                }

                if (!GetListSourceScanSupported())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_SOURCE_ERROR);
                }

                if (!GetResolutionFromFlatbed())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_RESOLUTION_ERROR);
                }

                if (!this.GetResolutionFromFeeder())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_RESOLUTION_ERROR);
                }

                // This runs after both per-source resolution lists are filled so
                // ResolutionListChange can choose from them. If SourceCurrent is still null at
                // this point, only an empty resolution name is replaced.
                SetDefaultResolution();

                if (!GetBrightnessOrContrastFromScanner())
                {
                    returnCode = Enum.SCANERRORCODE.WIA_ERROR_GENERAL_ERROR;
                    Logger.WriteError(LogMessage.GET_BRIGHTNESS_OR_CONTRAST_ERROR);
                }
            }

            // DisconnectDevice sits outside the success check, so it also runs after a failed
            // connect.
            Common.Utilities.DisconnectDevice();
            Logger.WriteInfo(LogMessage.DEVICEID_STATUS, returnCode.ToString());
            
            return returnCode;
        }

        /// <summary>
        /// Creates the list document size.
        /// </summary>
        /// <param name="maxHorizontal">The maximum horizontal.</param>
        /// <param name="minHorizontal">The minimum horizontal.</param>
        /// <param name="maxVertical">The maximum vertical.</param>
        /// <param name="minVertical">The minimum vertical.</param>
        /// <param name="DocumentSizeBase">The document size base.</param>
        private void CreateListDocumentSize(double maxHorizontal, double minHorizontal, double maxVertical, double minVertical,List< DocumentDevicePortalLibrary.Entities.PageSize> DocumentSizeBase)
        {
            // The existing collection is cleared in place rather than replaced, so anything
            // already holding a reference to DocumentSizeList sees the new contents. A new
            // collection is created only when none exists.
            if (this.m_ScanSetting.DocumentSizeList != null)
            {
                this.m_ScanSetting.DocumentSizeList.Clear();
            }
            else
            {
                this.m_ScanSetting.DocumentSizeList = new ObservableCollection<DocumentDevicePortalLibrary.Entities.PageSize>();
            }

            // CreateSourceDocumentSize builds the candidate sizes from the base list and the four
            // limits. A null or empty result leaves DocumentSizeList empty; otherwise its entries
            // are copied across one by one.
            List<DocumentDevicePortalLibrary.Entities.PageSize> documentSizeTemp = Common.Utilities.CreateSourceDocumentSize(maxHorizontal, minHorizontal, maxVertical, minVertical, DocumentSizeBase);
            if (documentSizeTemp != null && documentSizeTemp.Count > 0)
            {
                foreach (var result in documentSizeTemp)
                {
                    this.m_ScanSetting.DocumentSizeList.Add(result);
                }

                documentSizeTemp.Clear();
            }
        }

        /// <summary>
        /// Sources the selection change.
        /// </summary>
        public void SourceSelectionChange()
        {
            // Called when the chosen source changes: rebuilds DocumentSizeList from the size range
            // read for that source, then makes sure PageNameCurrent is still one of the offered
            // sizes. Nothing happens when SourceCurrent is null, and any exception is logged
            // rather than thrown.
            try
            {
                if (this.m_ScanSetting.SourceCurrent != null)
                {
                    switch (this.m_ScanSetting.SourceCurrent.Index)
                    {
                        // Flatbed limits come from GetDocumentSizeFromFlatbed, whose minimums are
                        // always 0.
                        case (int)ScanSettings.SCAN_SOURCES.FLATBED:
                            this.CreateListDocumentSize(
                                       this.m_ScanSetting.RangeFlatbed.MaxHorizontal,
                                       this.m_ScanSetting.RangeFlatbed.MinHorizontal,
                                       this.m_ScanSetting.RangeFlatbed.MaxVertical,
                                       this.m_ScanSetting.RangeFlatbed.MinVertical, scanDataOrginal.DocumentSizeBase);
                            break;

                        // Single-sided and duplex feeding share the feeder range read by
                        // GetDocumentSizeFromFeeder. A source index matching none of these cases
                        // leaves DocumentSizeList as it was, but the page name check below still
                        // runs against it.
                        case (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER:
                        case (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER_DUPLEX:
                            this.CreateListDocumentSize(
                                this.m_ScanSetting.RangeFeeder.MaxHorizontal,
                                this.m_ScanSetting.RangeFeeder.MinHorizontal,
                                this.m_ScanSetting.RangeFeeder.MaxVertical,
                                this.m_ScanSetting.RangeFeeder.MinVertical, scanDataOrginal.DocumentSizeBase);
                            break;
                    }

                    // The current page name is checked against the filtered list, so a size that
                    // is out of range for the new source is reset.
                    var pagesize = this.m_ScanSetting.DocumentSizeList.Where(entity => entity.PageName.Equals(this.m_ScanSetting.PageNameCurrent)).FirstOrDefault();

                    if (pagesize == null)
                    {
                        // Falls back to the page name for the current locale when the stored name
                        // is not in the list for the source.
                        this.m_ScanSetting.PageNameCurrent = Common.Utilities.GetPageNameFromLocale();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Sets the default resolution.
        /// </summary>
        public void SetDefaultResolution()
        {
            // A null or empty current name becomes the 300 dpi name before the list is rebuilt, so
            // ResolutionListChange always has a name to map.
            if (string.IsNullOrEmpty(this.m_ScanSetting.ResolutionNameCurrent))
            {
                this.m_ScanSetting.ResolutionNameCurrent = Resources.UID_SCAN_RES_300_DPI;
            }

            this.ResolutionListChange();
        }

        /// <summary>
        /// Resolution list changed event, fill list resolution value base resolution level
        /// </summary>
        public void ResolutionListChange()
        {
            // Rebuilds ResolutionList from the flatbed or feeder list for the current source and
            // keeps ResolutionNameCurrent valid for it, moving to the nearest supported resolution
            // when the current one is missing. Exceptions are logged, not thrown.
            try
            {
                string tempResolutionLevel = this.m_ScanSetting.ResolutionNameCurrent;
                // MapResolution(string) returns 300 for any name that matches none of the four
                // known names, so an unknown name is treated as 300 dpi when searching for the
                // nearest value.
                int resolutionCurrent = MapResolution(tempResolutionLevel);
                // Without a source there is no list to choose from, so both ResolutionList and the
                // current name are left untouched.
                if (this.m_ScanSetting.SourceCurrent == null || resolutionCurrent == 0)
                {
                    return;
                }

                ObservableCollection<Resolution> availableResolutionList;

                // get list resolution available, base resolution level
                if (this.m_ScanSetting.SourceCurrent.Index == (int)ScanSettings.SCAN_SOURCES.FLATBED)
                {
                    availableResolutionList = this.m_ScanSetting.ResolutionForFlatbedList;
                }
                else
                {
                    availableResolutionList = this.m_ScanSetting.ResolutionForFeederList;
                }

                // resetResolution stays true only when no entry in the source list carries the
                // current name. ResolutionList is cleared and refilled in place with Clone()
                // results rather than the per-source entries themselves.
                bool resetResolution = true;
                // for replace resolution value in the view
                this.m_ScanSetting.ResolutionList.Clear();

                foreach (DocumentDevicePortalLibrary.Entities.Resolution resolution in availableResolutionList)
                {
                    this.m_ScanSetting.ResolutionList.Add(resolution.Clone());
                    if (resolution.ResolutionName == tempResolutionLevel)
                    {
                        resetResolution = false;
                    }
                }

                // set nearest resolution value if this resolution not suport by scanner
                if (resetResolution && this.m_ScanSetting.ResolutionList.Count > 0)
                {
                    // Nearest match: with values 200, 300 and 600 and a current value of 400, the
                    // differences are 200, 100 and 200, so 300 is chosen. On a tie, such as 200
                    // and 600 against 400, First takes the value that comes earlier in the list.
                    int[] temp = this.m_ScanSetting.ResolutionList.Select(x => x.ResValue).ToArray();
                    var minDiff = temp.Min(x => Math.Abs(x - resolutionCurrent));
                    var nearestResolution = temp.First(x => Math.Abs(x - resolutionCurrent) == minDiff);
                    tempResolutionLevel = this.m_ScanSetting.ResolutionList.First(x => x.ResValue == nearestResolution).ResolutionName;
                }

                // When the name was found, or the rebuilt list is empty, the original name is
                // written back unchanged.
                this.m_ScanSetting.ResolutionNameCurrent = tempResolutionLevel;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
            }
        }

        /// <summary>
        /// Gets list supported color of scanner.
        /// </summary>
        /// <returns>if detect list supported color success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetListColorSupportScanner()
        {
            // Reads the current-intent property as a comma-separated list, appends one
            // ColorSettings per non-blank entry to ColorSettingList, then makes sure
            // ColorNameCurrent names one of them. HandleProcessCorruptedStateExceptions lets the
            // AccessViolationException handler below run for access violations, which the .NET
            // Framework runtime otherwise does not deliver to a catch block.
            bool isSuccess = false;
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);
                isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_CURRENT_INTENT), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_COLOR, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var colorTempArray = sbTemp.ToString().Split(',');

                    foreach (var result in colorTempArray)
                    {
                        ColorSettings color;
                        // Entries are tested for blankness after trimming but compared with the
                        // constants untrimmed, so a recognised entry must match a constant
                        // exactly, spaces included.
                        if (!string.IsNullOrEmpty(result.Trim()))
                        {
                            color = new ColorSettings();
                            // Index and Value are equal for colour (1) and grayscale (2) but
                            // differ for monochrome (Index 3, Value 4).
                            if (Constants.DEFAULT_SCAN_PROPER_STRING_COLOR.Equals(result))
                            {
                                color.Index = 1;
                                color.Value = 1;
                                color.ColorName = Resources.UID_SCAN_COLOR;
                            }
                            else if (Constants.DEFAULT_SCAN_PROPER_STRING_MONOCHROME.Equals(result))
                            {
                                color.Value = 4;
                                color.Index = 3;
                                color.ColorName = Resources.UID_SCAN_COLOR_BACK_WHITE;
                            }
                            else if (Constants.DEFAULT_SCAN_PROPER_STRING_GRAYSCALE.Equals(result))
                            {
                                color.Value = 2;
                                color.Index = 2;
                                color.ColorName = Resources.UID_SCAN_COLOR_GRAY_SCALE;
                            }

                            // Each reader adds to the shared collections through
                            // RunInUiThreadSync, while scalar fields such as ColorNameCurrent are
                            // assigned directly on the calling thread.
                            Common.Utilities.RunInUiThreadSync(new Action(() =>
                            {
                                this.m_ScanSetting.ColorSettingList.Add(color);
                            }));
                        }
                    }

                    // If the stored colour name is not among the entries in the list, colour
                    // becomes the selection, even when the scanner did not report colour.
                    var colorTemp = this.m_ScanSetting.ColorSettingList.Where(entity => entity.ColorName.Equals(this.m_ScanSetting.ColorNameCurrent)).FirstOrDefault();

                    if (colorTemp == null)
                    {
                        this.m_ScanSetting.ColorNameCurrent = Resources.UID_SCAN_COLOR;
                    }
                }

                // A failed read returns false and an empty reply returns true; in both cases the
                // list and current colour are left untouched.
                return isSuccess;
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the document size from feeder.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetDocumentSizeFromFeeder()
        {
            // Reads the four sheet-feed size limits into RangeFeeder. Only the first read decides
            // the result: if it fails, the method returns false at once. A later failed or empty
            // read just keeps that field's previous value.
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);
                bool isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_HORIZONTAL_MAX_SHEET_FEED_SIZE), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_HORIZONTAL_MAX_SHEET_FEED_SIZE, sbTemp);
                if (isSuccess)
                {
                    if (sbTemp.Length > 0)
                    {
                        // Replies are parsed as whole numbers and widened to double. A non-numeric
                        // reply throws FormatException, which is logged and returns false, and any
                        // limits stored before it are kept.
                        this.m_ScanSetting.RangeFeeder.MaxHorizontal = (double)Convert.ToInt32(sbTemp.ToString());
                    }

                    sbTemp = new StringBuilder(128);
                    isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_HORIZONTAL_MIN_SHEET_FEED_SIZE), sbTemp);
                    Logger.WriteInfo(LogMessage.SCAN_HORIZONTAL_MIN_SHEET_FEED_SIZE, sbTemp);
                    if (isSuccess && sbTemp.Length > 0)
                    {
                        this.m_ScanSetting.RangeFeeder.MinHorizontal = (double)Convert.ToInt32(sbTemp.ToString());
                    }

                    sbTemp = new StringBuilder(128);
                    isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_VERTICAL_MIN_SHEET_FEED_SIZE), sbTemp);
                    Logger.WriteInfo(LogMessage.SCAN_VERTICAL_MIN_SHEET_FEED_SIZE, sbTemp);
                    if (isSuccess && sbTemp.Length > 0)
                    {
                        this.m_ScanSetting.RangeFeeder.MinVertical = (double)Convert.ToInt32(sbTemp.ToString());
                    }

                    sbTemp = new StringBuilder(128);
                    isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_VERTICAL_MAX_SHEET_FEED_SIZE), sbTemp);
                    Logger.WriteInfo(LogMessage.SCAN_VERTICAL_MAX_SHEET_FEED_SIZE, sbTemp);
                    if (isSuccess && sbTemp.Length > 0)
                    {
                        this.m_ScanSetting.RangeFeeder.MaxVertical = (double)Convert.ToInt32(sbTemp.ToString());
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the document size from flatbed.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetDocumentSizeFromFlatbed()
        {
            // Reads the flatbed's maximum width and height into RangeFlatbed; the scanner is not
            // asked for minimums, which are set to 0. Only the first read's success decides the
            // result.
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);
                bool isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_HORIZONTAL_MAX_BED_SIZE), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_HORIZONTAL_MAX_BED_SIZE, sbTemp);

                if (isSuccess)
                {
                    if (sbTemp.Length > 0)
                    {
                        this.m_ScanSetting.RangeFlatbed.MaxHorizontal = Convert.ToDouble(sbTemp.ToString());
                    }

                    sbTemp = new StringBuilder(128);
                    PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_VERTICAL_MAX_BED_SIZE), sbTemp);
                    Logger.WriteInfo(LogMessage.SCAN_VERTICAL_MAX_BED_SIZE, sbTemp);
                    if (sbTemp.Length > 0)
                    {
                        this.m_ScanSetting.RangeFlatbed.MaxVertical = Convert.ToDouble(sbTemp.ToString());
                    }

                    // Zero minimums mean SourceSelectionChange limits flatbed sizes by the
                    // maximums alone.
                    this.m_ScanSetting.RangeFlatbed.MinHorizontal = 0;
                    this.m_ScanSetting.RangeFlatbed.MinVertical = 0;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the brightness or contrast from scanner.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetBrightnessOrContrastFromScanner()
        {
            // Reads the brightness and then the contrast range, each as a comma-separated list,
            // and stores items 0, 2 and 3 as the minimum, maximum and increment before
            // recalculating the displayed values. For example, a reply of -100,0,100,1 gives
            // minimum -100, maximum 100 and increment 1, and the 0 at index 1 is not stored.
            bool isSuccess = false;
            try
            {
                List<double> tempBrightness = new List<double>();
                StringBuilder sbTemp = new StringBuilder(128);

                isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_SCAN_BRIGHTNESS_PERCENTS.Key), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_BRIGHTNESS, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var valueArray = sbTemp.ToString().Split(',');
                    foreach (var text in valueArray)
                    {
                        // Empty pieces are skipped, so a trailing comma adds nothing. A reply with
                        // fewer than four numbers throws ArgumentOutOfRangeException at the
                        // indexing below, which is caught, logged and returns false.
                        if (!string.IsNullOrEmpty(text))
                        {
                            tempBrightness.Add((double)Convert.ToInt32(text));
                        }
                    }

                    this.m_ScanSetting.BrightnessSettings.OriginalMin = tempBrightness[0];
                    this.m_ScanSetting.BrightnessSettings.OriginalMax = tempBrightness[2];
                    this.m_ScanSetting.BrightnessSettings.IncrementOriginal = tempBrightness[3];
                    this.m_ScanSetting.BrightnessSettings.CalculatorDisplayValue();
                    // tempBrightness is reused for the contrast values, so it is emptied here
                    // before the second read.
                    tempBrightness.Clear();
                    sbTemp.Clear();
                }

                // isSuccess is overwritten by this read, so the method's result reflects the
                // contrast read alone. A failed brightness read followed by a good contrast read
                // still returns true.
                isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_SCAN_CONTRAST_PERCENTS.Key), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_CONTRAST, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var valueArray = sbTemp.ToString().Split(',');
                    foreach (var text in valueArray)
                    {
                        if (!string.IsNullOrEmpty(text))
                        {
                            tempBrightness.Add((double)Convert.ToInt32(text));
                        }
                    }

                    this.m_ScanSetting.ContrastSettings.OriginalMin = tempBrightness[0];
                    this.m_ScanSetting.ContrastSettings.OriginalMax = tempBrightness[2];
                    this.m_ScanSetting.ContrastSettings.IncrementOriginal = tempBrightness[3];
                    this.m_ScanSetting.ContrastSettings.CalculatorDisplayValue();
                    tempBrightness.Clear();
                    sbTemp.Clear();
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                isSuccess = false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets the resolution from flatbed.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetResolutionFromFlatbed()
        {
            // Asks NativeMethods for the flatbed resolutions and appends to
            // ResolutionForFlatbedList only those equal to the 200, 300, 400 or 600 dpi levels,
            // each named by MapResolution(int). Any other value the scanner reports is dropped.
            bool isSuccess = false;
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);

                isSuccess = PrintScanHub.Common.NativeMethods.GetRangeResolutionForFlatbed(sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_RESOLUTION, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var resoultionArray = sbTemp.ToString().Split(',');

                    foreach (var resoult in resoultionArray)
                    {
                        if (!string.IsNullOrEmpty(resoult.Trim()))
                        {
                            // Convert.ToInt32 accepts surrounding whitespace, so an entry like "
                            // 300" parses. Non-numeric text throws FormatException, which is
                            // caught below and returns false, and entries already added stay in
                            // the list.
                            int res = Convert.ToInt32(resoult);
                            if (res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_200_DPI ||
                                res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_300_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_400_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_600_DPI)
                            {
                                // Restmp is declared inside the loop body, so each queued action
                                // captures its own instance.
                                Resolution Restmp = new Resolution();
                                Restmp.ResValue = res;
                                Restmp.ResolutionName = MapResolution(res);

                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.ResolutionForFlatbedList.Add(Restmp);
                                }));
                            }
                        }
                    }

                    isSuccess = true;
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                isSuccess = false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets the resolution from feeder.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetResolutionFromFeeder()
        {
            // Same filtering as GetResolutionFromFlatbed, applied to the feeder reply and appended
            // to ResolutionForFeederList, which ResolutionListChange uses for every source other
            // than flatbed.
            bool isSuccess = false;
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);

                isSuccess = PrintScanHub.Common.NativeMethods.GetRangeResolutionForFeeder(sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_RESOLUTION, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var resoultionArray = sbTemp.ToString().Split(',');

                    foreach (var resoult in resoultionArray)
                    {
                        if (!string.IsNullOrEmpty(resoult.Trim()))
                        {
                            int res = Convert.ToInt32(resoult);
                            if (res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_200_DPI ||
                                res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_300_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_400_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_600_DPI)
                            {
                                Resolution Restmp = new Resolution();
                                Restmp.ResValue = res;
                                Restmp.ResolutionName = MapResolution(res);

                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.ResolutionForFeederList.Add(Restmp);
                                }));
                            }
                        }
                    }

                    isSuccess = true;
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                isSuccess = false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Gets the resolution from scanner.
        /// </summary>
        /// <returns>return list resolution detect from scanner</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetResolutionFromScanner()
        {
            // Reads the X resolution property and appends the four recognised levels straight to
            // ResolutionList rather than to a per-source list. GetSettingsFromScanner does not
            // call it.
            bool isSuccess = false;
            try
            {
                StringBuilder sbTemp = new StringBuilder(128);
                isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_ScannerProperty.WIA_IPS_XRES), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_RESOLUTION, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var resoultionArray = sbTemp.ToString().Split(',');

                    foreach (var resoult in resoultionArray)
                    {
                        if (!string.IsNullOrEmpty(resoult.Trim()))
                        {
                            int res = Convert.ToInt32(resoult);
                            if (res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_200_DPI ||
                                res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_300_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_400_DPI ||
                                 res == (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_600_DPI)
                            {
                                Resolution Restmp = new Resolution();
                                Restmp.ResValue = res;
                                Restmp.ResolutionName = MapResolution(res);

                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.ResolutionList.Add(Restmp);
                                }));
                            }

                            // This runs for every non-blank entry, recognised or not, so after any
                            // such entry the current name is the 300 dpi name, whether or not 300
                            // dpi was reported.
                            this.m_ScanSetting.ResolutionNameCurrent = Resources.UID_SCAN_RES_300_DPI;
                        }
                    }

                    isSuccess = true;
                }
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                isSuccess = false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Maps the resolution.
        /// </summary>
        /// <param name="res">The resolution.</param>
        /// <returns></returns>
        private string MapResolution(int res)
        {
            // Turns a resolution level into its resource name, and any other number gives an empty
            // string. The readers check for one of the four levels before calling it.
            string resolutionLevel = string.Empty;
            switch (res)
            {
                case (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_200_DPI:
                    resolutionLevel = Resources.UID_SCAN_RES_200_DPI;
                    break;
                case (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_300_DPI:
                    resolutionLevel = Resources.UID_SCAN_RES_300_DPI;
                    break;
                case (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_400_DPI:
                    resolutionLevel = Resources.UID_SCAN_RES_400_DPI;
                    break;
                case (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_600_DPI:
                    resolutionLevel = Resources.UID_SCAN_RES_600_DPI;
                    break;
                default:
                    break;
            }

            return resolutionLevel;
        }

        /// <summary>
        /// Maps the resolution.
        /// </summary>
        /// <param name="res">The resolution.</param>
        /// <returns></returns>
        private int MapResolution(string res)
        {
            // Reverse of the other overload, using exact string equality with the resource names.
            // A null or unmatched name falls back to 300.
            int resolutionLevel = 300;
            if (res == Resources.UID_SCAN_RES_200_DPI)
            {
                resolutionLevel = (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_200_DPI;
            }
            else if (res == Resources.UID_SCAN_RES_300_DPI)
            {
                resolutionLevel = (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_300_DPI;
            }
            else if (res == Resources.UID_SCAN_RES_400_DPI)
            {
                resolutionLevel = (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_400_DPI;
            }
            else if (res == Resources.UID_SCAN_RES_600_DPI)
            {
                resolutionLevel = (int)ScanSettings.SCAN_RESOLUTION_LEVEL.RES_600_DPI;
            }

            return resolutionLevel;
        }

        /// <summary>
        /// Gets the list source scan supported.
        /// </summary>
        /// <returns>if get success return is true else return false</returns>
        [HandleProcessCorruptedStateExceptions]
        public bool GetListSourceScanSupported()
        {
            // Reads the document-handling capability list and adds a Source for each FLAT, FEED or
            // DUP token, then checks that SourceNameCurrent names one of the sources.
            try
            {
                var sSourceCapability = this.m_DeviceScannerProperty.WIA_SCAN_DOCUMENT_HANDLING_CAPABILITES.Key;

                StringBuilder sbTemp = new StringBuilder(128);
                bool isSuccess = PrintScanHub.Common.NativeMethods.GetProperty(int.Parse(this.m_DeviceScannerProperty.WIA_SCAN_DOCUMENT_HANDLING_CAPABILITES.Key), sbTemp);
                Logger.WriteInfo(LogMessage.SCAN_LIST_SOURCE, sbTemp);
                if (isSuccess && sbTemp.Length > 0)
                {
                    var sourceTempArray = sbTemp.ToString().Split(',');

                    foreach (var result in sourceTempArray)
                    {
                        if (!string.IsNullOrEmpty(result.Trim()))
                        {
                            // Flatbed is inserted at the front while the feeder modes are
                            // appended, so flatbed comes first whatever order the scanner reports;
                            // inserting at Count, as for duplex, has the same effect as Add.
                            // Tokens are matched exactly and case-sensitively, so a token with
                            // surrounding spaces matches none of them.
                            if (result.Equals("FLAT"))
                            {
                                var source = new Source() { SourceName = Resources.UID_SCAN_SOURCE_FLATBED, Index = (int)ScanSettings.SCAN_SOURCES.FLATBED, SourceNameDisplay = string.Empty };
                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.SourceList.Insert(0, source);
                                }));
                            }

                            if (result.Equals("FEED"))
                            {
                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.SourceList.Add(new Source() { SourceName = Resources.UID_SCAN_SOURCE_FEEDER_ONE_SIDE, Index = (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER, SourceNameDisplay = string.Empty });
                                }));
                            }

                            if (result.Equals("DUP"))
                            {
                                Common.Utilities.RunInUiThreadSync(new Action(() =>
                                {
                                    this.m_ScanSetting.SourceList.Insert(this.m_ScanSetting.SourceList.Count, new Source() { SourceName = Resources.UID_SCAN_SOURCE_FEEDER_BOTH_SIDE, Index = (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER_DUPLEX, SourceNameDisplay = string.Empty });
                                }));
                            }
                        }
                    }

                    // As with colour, an unmatched stored source name is replaced by the flatbed
                    // name, even when the scanner did not report a flatbed.
                    var sourceNameTemp = this.m_ScanSetting.SourceList.Where(entity => entity.SourceName.Equals(this.m_ScanSetting.SourceNameCurrent)).FirstOrDefault();

                    if (sourceNameTemp == null)
                    {
                        this.m_ScanSetting.SourceNameCurrent = Resources.UID_SCAN_SOURCE_FLATBED;
                    }

                    return true;
                }
            }
            catch (FormatException fex)
            {
                // int.Parse of the property key raises FormatException or OverflowException when
                // the key is not a 32-bit integer. Each is logged and gives false, as does any
                // other exception.
                Logger.WriteError(fex);
                return false;
            }
            catch (OverflowException oEx)
            {
                Logger.WriteError(oEx);
                return false;
            }
            catch (AccessViolationException aex)
            {
                Logger.WriteError(aex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex);
                return false;
            }

            // Reached when GetProperty fails or returns an empty reply; SourceList and the current
            // source name are then left unchanged.
            return false;
        }

        /// <summary>
        /// Regets the settings from scanner.
        /// </summary>
        /// <returns></returns>
        public Enum.SCANERRORCODE RegetSettingsFromScanner()
        {
            // Repeats the full load against m_DeviceID, which SetDeviceID may have changed. The
            // readers add to the same collections again; nothing in this class empties
            // ColorSettingList, SourceList or the per-source resolution lists first.
            return GetSettingsFromScanner();
        }

        /// <summary>
        /// Sets the device identifier.
        /// </summary>
        /// <param name="deviceID">The device identifier.</param>
        public void SetDeviceID(String deviceID)
        {
            // Only stores the id; nothing is read from the new device until
            // RegetSettingsFromScanner is called.
            this.m_DeviceID = deviceID;
        }

        /// <summary>
        /// Ons the call back get message error.
        /// </summary>
        /// <param name="szMessageError">The sz message error.</param>
        /// <param name="iLineCode">The i line code.</param>
        [HandleProcessCorruptedStateExceptions]
        private void onCallBackGetMessageError(string szMessageError, int iLineCode)
        {
            try
            {
                // Logs messages sent through the registered callback. A message containing the
                // text ERROR, matched case-sensitively, is logged as an error and anything else as
                // info; null or empty messages are ignored.
                string isError = "ERROR";
                var lineCode = Convert.ToString(iLineCode);
                if (!string.IsNullOrEmpty(szMessageError))
                {
                    if (szMessageError.IndexOf(isError) != -1)
                    {
                        // The line code is appended with no separator in both branches, so a
                        // message ending in ERROR with code 42 is logged as ending in ERROR42.
                        Logger.WriteError(szMessageError + iLineCode.ToString());
                    }
                    else
                    {
                        Logger.WriteInfo(szMessageError + lineCode);
                    }
                }
            }
            catch (AccessViolationException aex)
            {
                // Only AccessViolationException is caught here, so any other exception propagates
                // out of the callback.
                Logger.WriteError(aex);
            }
        }
    }
}
