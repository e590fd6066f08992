/*
 * Turns a printer status reply into display rows for a status view. GetStatus reads the first
 * status string. GetTonner walks the supplies and keeps recognised colours. It maps each supply's
 * numeric status through GetTonnerType according to the caller's status type, builds a row with
 * CreateTonerDisplay and orders rows with SortTonerByPriority. GetTrayStatus does the same for
 * input trays through GetTrayType, CreateTrayDisplay and SortTrayByPriority. Labels come from
 * localized resources looked up by a key built from the colour or tray name, with the raw name as
 * fallback. Exceptions are logged and surface as false, null or an unsorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentDevicePortalLibrary.Common;
using DocumentDevicePortalLibrary.Entities;
using PrintScanHub.OEM;
using PrintScanHub.Properties;

namespace PrintScanHub.Controller.Device
{
  public class PrinterUtil
  {
    /// <summary>
    /// Get printer Status
    /// </summary>
    /// <param name="printerStatusProperties"></param>
    /// <param name="printerStatus"></param>
    /// <returns></returns>
    public static bool GetStatus(PrinterStatusProperties printerStatusProperties, ref string printerStatus)
    {
      try
      {
        if (printerStatusProperties != null &&
                printerStatusProperties.body != null &&
                printerStatusProperties.body.listStatus.Count > 0 &&
                !string.IsNullOrEmpty(printerStatusProperties.body.listStatus[0].status_string))
        {
          printerStatus = printerStatusProperties.body.listStatus[0].status_string;
          // The device's exact "Ready/Stanby" text is replaced by the localized ready string, and
          // any other status is shown as received.
          if (printerStatus.Equals("Ready/Stanby"))
          {
            printerStatus = Resources.UID_READY_STAND_BY;
          }
          Logger.WriteInfo(LogMessage.GetStatus, printerStatus);
          return true;
        }
        return false;
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return false;
      }
    }

    /// <summary>
    /// Get tonner status
    /// </summary>
    /// <param name="printerStatusProperties">printerStatusProperties</param>
    /// <param name="lstDetailStatus">List tonner status</param>
    /// <param name="stsType">status type</param>
    /// <returns> true: get status success</returns>
    public static bool GetTonner(PrinterStatusProperties printerStatusProperties, ref List<DetailStatus> lstDetailStatus, int stsType)
    {
      try
      {
        if (printerStatusProperties != null)
        {
          foreach (PrinterStatusProperties.Supply supply in printerStatusProperties.body.listSupplies)
          {
            Logger.WriteInfo(LogMessage.GetTonner_1, supply.color);
            // Colours are matched against Constants.ListSuppliesColor after lower-casing and
            // trimming. The original untrimmed string is still what gets passed on for names,
            // colour values and sort keys.
            if (!string.IsNullOrEmpty(supply.color) && Constants.ListSuppliesColor.Contains(supply.color.ToLowerInvariant().Trim()))
            {
              Logger.WriteInfo(LogMessage.GetTonner_2, supply.remaining);
              Logger.WriteInfo(LogMessage.GetTonner_3, supply.supply_status);
              // A supply is kept if either field is present. A missing or non-numeric field parses
              // as 0, so an absent remaining level shows as 0 and an unparseable status counts as
              // status 0.
              if (!string.IsNullOrEmpty(supply.remaining) || !string.IsNullOrEmpty(supply.supply_status))
              {
                int remaining;
                int supplyStatus;
                int.TryParse(supply.remaining, out remaining);
                int.TryParse(supply.supply_status, out supplyStatus);

                Logger.WriteInfo("stsType : {0}", stsType);
                // Example: supply_status "1" with stsType 129 gives REPLACE, which
                // CreateTonerDisplay turns into the replace-toner text with the error icon.
                Enum.TONERTYPE tonerType = GetTonnerType(remaining, supplyStatus, stsType);
                DetailStatus detailStatus = CreateTonerDisplay(tonerType, supply.color, remaining);
                if (detailStatus != null)
                {
                  lstDetailStatus.Add(detailStatus);
                }
              }
            }
          }
          if (lstDetailStatus.Count > 0)
          {
            // Reassigning the ref parameter hands the caller a new sorted list instead of
            // reordering the original in place.
            lstDetailStatus = SortTonerByPriority(lstDetailStatus);
          }
        }
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return false;
      }
      return lstDetailStatus.Count > 0;
    }

    /// <summary>
    /// detail status follow type
    /// </summary>
    /// <param name="remaining"></param>
    /// <param name="supplyStatus"></param>
    /// <param name="type"></param>
    private static Enum.TONERTYPE GetTonnerType(int remaining, int supplyStatus, int type)
    {
      Enum.TONERTYPE tonerType = Enum.TONERTYPE.NORMAL;
      switch (type)
      {
        case 128:
          // Management Information
          switch (supplyStatus)
          {
            case 4: // OK
            case 5: // OKWithCaution
              tonerType = Enum.TONERTYPE.NORMAL;
              break;
            case 3: // Other
              tonerType = Enum.TONERTYPE.CHARGE;
              break;
            case 1: // Urgent
            case 2: // NonUrgent
              tonerType = Enum.TONERTYPE.REPLACE;
              break;
            case 0: // Unknown
              tonerType = Enum.TONERTYPE.NOTSET;
              break;
            default:
              // Status codes outside 0 to 5 land here. A remaining level of -100 marks the supply
              // as not set and any other level as unknown; only UNKNOWN later shows a hyphen.
              if (remaining == -100)
              {
                tonerType = Enum.TONERTYPE.NOTSET;
              }
              else
              {
                tonerType = Enum.TONERTYPE.UNKNOWN;
              }
              break;
          }
          break;
        case 129:
          // Quantity
          tonerType = Enum.TONERTYPE.NOTSET;
          if (supplyStatus == 5)
          {
            tonerType = Enum.TONERTYPE.NORMAL;
          }
          else if (supplyStatus == 4)
          {
            tonerType = Enum.TONERTYPE.PREPARING;
          }
          else if (supplyStatus == 3)
          {
            tonerType = Enum.TONERTYPE.CHARGE;
          }
          else if (supplyStatus == 1 || supplyStatus == 2)
          {
            tonerType = Enum.TONERTYPE.REPLACE;
          }
          break;
        case 132:
        case 133:
          // With conditions
          // SuppliesSupply(Percentage)
          tonerType = Enum.TONERTYPE.NOTSET;
          if (supplyStatus == 5)
          {
            tonerType = Enum.TONERTYPE.NORMAL;
          }
          else if (supplyStatus == 4)
          {
            tonerType = Enum.TONERTYPE.PREPARING;
          }
          else if (supplyStatus == 3)
          {
            tonerType = Enum.TONERTYPE.CHARGE;
          }
          else if (supplyStatus == 1 || supplyStatus == 2)
          {
            tonerType = Enum.TONERTYPE.REPLACE;
          }
          break;
      }
      return tonerType;
    }

    /// <summary>
    /// create toner display for 84h
    /// </summary>
    /// <param name="tonerType"></param>
    /// <param name="remaining"></param>
    /// <param name="lstDetailStatus"></param>
    private static void create84hTonerDisplay(Enum.TONERTYPE tonerType, int remaining, ref List<DetailStatus> lstDetailStatus)
    {
      lstDetailStatus = new List<DetailStatus>();
      String[] colors = { "black", "cyan", "magenta", "yellow" };
      foreach (string color in colors)
      {
        DetailStatus detailStatus = CreateTonerDisplay(tonerType, color, remaining);

        if (detailStatus != null)
        {
          lstDetailStatus.Add(detailStatus);
        }
      }
    }

    /// <summary>
    /// create toner display by type
    /// </summary>
    /// <param name="type"></param>
    /// <param name="color"></param>
    /// <param name="remaining"></param>
    private static DetailStatus CreateTonerDisplay(Enum.TONERTYPE type, string color, int remaining)
    {
      try
      {
        DetailStatus detailStatus = new DetailStatus();
        detailStatus.VisibleHyphen = Visibility.Hidden;

        string name = string.Empty;
        // Unknown or other colours use the generic unknown label. Any other colour is looked up by
        // key, e.g. "cyan" becomes UID_MNG_TONER_CYAN. The key is built without trimming, so "
        // cyan" finds no resource and the raw colour text becomes the name.
        if (color.ToLowerInvariant().Trim().Equals("unknown") || color.ToLowerInvariant().Trim().Equals("other"))
        {
          name = Resources.UID_MNG_TONER_UNKNOWN;
        }
        else
        {
          name = Resources.ResourceManager.GetString("UID_MNG_TONER_" + color.ToUpperInvariant(), Resources.Culture);
        }

        if (string.IsNullOrEmpty(name))
        {
          name = color;
        }

        detailStatus.Name = name;

        detailStatus.TonerValue = remaining;
        // ConvertColor matches exact lower-case names, so "Cyan" or " cyan" gets an empty colour
        // value. IndexSortToner keeps the raw text, which the sort later trims and lower-cases.
        detailStatus.TonerColor = ConvertColor(color);
        detailStatus.IndexSortToner = color;
        // The level bar appears only for 0 to 100 inclusive, so -100 or 101 hide it. A missing
        // remaining value, parsed as 0, still shows an empty bar.
        if (0 <= remaining && remaining <= 100)
        {
          detailStatus.VisibleToner = Visibility.Visible;
        }
        else
        {
          detailStatus.VisibleToner = Visibility.Hidden;
        }
        // NOTSET and UNKNOWN share the unknown text but display differently: NOTSET shows the
        // error icon, while UNKNOWN shows a hyphen and no alert.
        switch (type)
        {
          case Enum.TONERTYPE.NORMAL:
            detailStatus.Status = Resources.UID_DDS_TONER_NORMAL;
            detailStatus.VisibleAlert = Visibility.Hidden;
            break;
          case Enum.TONERTYPE.PREPARING:
            detailStatus.Status = Resources.UID_DDS_TONER_PREPARE;
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_INFO;
            detailStatus.VisibleAlert = Visibility.Visible;
            break;
          case Enum.TONERTYPE.CHARGE:
            detailStatus.Status = Resources.UID_DDS_TONER_CHANGE_TONER_REQUEST;
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_WARNING;
            detailStatus.VisibleAlert = Visibility.Visible;
            break;
          case Enum.TONERTYPE.REPLACE:
            detailStatus.Status = Resources.UID_DDS_TONER_REPLACE_TONER;
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailStatus.VisibleAlert = Visibility.Visible;
            break;
          case Enum.TONERTYPE.NOTSET:
            detailStatus.Status = Resources.UID_MNG_TONER_UNKNOWN;
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailStatus.VisibleAlert = Visibility.Visible;
            break;
          case Enum.TONERTYPE.UNKNOWN:
            detailStatus.Status = Resources.UID_MNG_TONER_UNKNOWN;
            detailStatus.VisibleHyphen = Visibility.Visible;
            detailStatus.VisibleAlert = Visibility.Hidden;
            break;
        }
        return detailStatus;
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        // Both callers here skip a null result, so a row that fails to build is simply dropped.
        return null;
      }
    }

    /// <summary>
    /// convert color name to hex value
    /// </summary>
    /// <param name="colorName"> color name</param>
    /// <returns>hex value</returns>
    private static string ConvertColor(string colorName)
    {
      string colorValue = string.Empty;
      try
      {
        switch (colorName)
        {
          case "black":
            colorValue = "#000000";
            break;
          case "cyan":
            colorValue = "#15A3D3";
            break;
          case "magenta":
            colorValue = "#CE318D";
            break;
          case "yellow":
            colorValue = "#EADB52";
            break;
        }
        return colorValue;
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return string.Empty;
      }
    }

    /// <summary>
    /// get weight priority tonner
    /// </summary>
    /// <param name="priority">priority tonner</param>
    /// <returns>weight priority tonner</returns>
    private static int MapPriority(string priority)
    {
      switch (priority.ToLowerInvariant())
      {
        case "cyan": return 1;
        case "magenta": return 2;
        case "yellow": return 3;
        case "black": return 4;
        default: return 5;
      }
    }

    /// <summary>
    /// Sorting a list of tonner status by weight priority tonner
    /// </summary>
    /// <param name="lstDetailStatus"> list of tonner status</param>
    /// <returns>list of tonner status is sorted</returns>
    public static List<DetailStatus> SortTonerByPriority(List<DetailStatus> lstDetailStatus)
    {
      try
      {
        // OrderBy is stable, so rows with equal weight, such as two unrecognised colours, keep
        // their input order. A null IndexSortToner throws, and the unsorted list is returned.
        var sortedList = lstDetailStatus.OrderBy(toner => MapPriority(toner.IndexSortToner.Trim()));
        return sortedList.ToList();
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return lstDetailStatus;
      }
    }

    /// <summary>
    /// Get Trays Status
    /// </summary>
    /// <param name="printerStatusProperties"></param>
    /// <param name="lstTrayStatus"></param>
    /// <returns></returns>
    public static bool GetTrayStatus(PrinterStatusProperties printerStatusProperties, ref List<DetailStatus> lstTrayStatus)
    {
      try
      {
        if (printerStatusProperties != null)
        {
          foreach (PrinterStatusProperties.InputInfor inputInfor in printerStatusProperties.body.listInputInfor)
          {
            // A tray is skipped unless its name, level and status text are all present.
            if (!string.IsNullOrEmpty(inputInfor.paper_source_name) && !string.IsNullOrEmpty(inputInfor.current_level)
                                                                    && !string.IsNullOrEmpty(inputInfor.paper_source_status_string))
            {
              int Paper = 0; // current_level = -3 : UNKNOWN
              int TrayStatus = 0; // paper_source_status_string = OK : NORMAL
              // Example: status "OK" with level "-3" gives Paper 1 and TrayStatus 1, so NORMAL.
              // Status "OK" with level "50" gives 0 and 1, so SETPAPER, or MANUALFEED for a tray
              // named MPF. Any status other than exactly "OK" gives UNKNOWN.
              if (inputInfor.paper_source_status_string.Equals("OK"))
              {
                TrayStatus = 1;
              }
              if (inputInfor.current_level.Equals("-3"))
              {
                Paper = 1;
              }
              Logger.WriteInfo(LogMessage.GetTrayStatus, inputInfor.paper_source_name, inputInfor.current_level, inputInfor.paper_source_status_string);
              Enum.TRAYTYPE trayType = GetTrayType(Paper, TrayStatus, inputInfor.paper_source_name);
              // OTHER comes back only when GetTrayType throws, and such trays are left out.
              if (trayType != Enum.TRAYTYPE.OTHER)
              {
                DetailStatus detailStatus = CreateTrayDisplay(trayType, inputInfor.paper_source_name);
                if (detailStatus != null)
                {
                  lstTrayStatus.Add(detailStatus);
                }
              }
            }
          }
          if (lstTrayStatus.Count > 0)
          {
            lstTrayStatus = SortTrayByPriority(lstTrayStatus);
          }
        }
        else
        {
          return false;
        }
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return false;
      }
      return lstTrayStatus.Count > 0;
    }

    /// <summary>
    /// get weight priority tray
    /// </summary>
    /// <param name="priority">tray name</param>
    /// <returns>weight priority tray</returns>
    private static int MapPriorityTray(string priority)
    {
      switch (priority.ToLowerInvariant())
      {
        case "tray1": return 1;
        case "tray2": return 2;
        default: return 3;
      }
    }

    /// <summary>
    /// Sorting a list of tray status by weight priority tray.
    /// </summary>
    /// <param name="lstTrayStatus">list of tray status</param>
    /// <returns>list of tray status is sorted</returns>
    public static List<DetailStatus> SortTrayByPriority(List<DetailStatus> lstTrayStatus)
    {
      try
      {
        // CreateTrayDisplay stores TrayName without spaces, so a source named "Tray 1" matches
        // "tray1" here.
        var sortedList = lstTrayStatus.OrderBy(tray => MapPriorityTray(tray.TrayName.ToLowerInvariant().Trim()));
        return sortedList.ToList();
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return lstTrayStatus;
      }
    }

    /// <summary>
    /// Get tray status
    /// </summary>
    /// <param name="Paper">current level of paper</param>
    /// <param name="TrayStatus">tray has normal status or not</param>
    /// <returns>TRAYTYPE</returns>
    public static Enum.TRAYTYPE GetTrayType(int Paper, int TrayStatus, string trayName)
    {
      Enum.TRAYTYPE retTray = Enum.TRAYTYPE.OTHER;
      try
      {
        if (Paper == 1 && TrayStatus == 1)
        {
          retTray = Enum.TRAYTYPE.NORMAL;
        }
        else if (Paper == 0 && TrayStatus == 1)
        {
          // Only this name check can throw, on a null name, and the empty catch then returns
          // OTHER.
          if (trayName.ToLowerInvariant().Trim().Equals("mpf"))
          {
            retTray = Enum.TRAYTYPE.MANUALFEED;
          }
          else
          {
            retTray = Enum.TRAYTYPE.SETPAPER;
          }
        }
        else
        {
          retTray = Enum.TRAYTYPE.UNKNOWN;
        }
      }
      catch { }
      return retTray;
    }

    /// <summary>
    /// create tray display by type
    /// </summary>
    /// <param name="type"></param>
    /// <param name="srcName"></param>
    private static DetailStatus CreateTrayDisplay(Enum.TRAYTYPE type, string srcName)
    {
      try
      {
        DetailStatus detailStatus = new DetailStatus();

        detailStatus.VisibleToner = Visibility.Hidden;
        detailStatus.VisibleAlert = Visibility.Hidden;
        detailStatus.VisibleHyphen = Visibility.Hidden;

        //Get tray Name
        srcName = srcName.Replace(" ", string.Empty);
        // Spaces are removed before the key is built, so "Tray 1" looks up UID_DDS_TONER_TRAY1. A
        // missing resource shows the space-free source name instead.
        string name = Resources.ResourceManager.GetString("UID_DDS_TONER_" + srcName.ToUpperInvariant(), Resources.Culture);
        if (string.IsNullOrEmpty(name))
        {
          detailStatus.Name = srcName;
        }
        else
        {
          detailStatus.Name = name;
        }
        // TrayName keeps the space-free, original-case name that SortTrayByPriority later keys on.
        detailStatus.TrayName = srcName;

        //Get tray status
        switch (type)
        {
          // NORMAL and MANUALFEED keep the alert hidden from the defaults above, while SETPAPER
          // and UNKNOWN show the error icon. Any other type, such as OTHER, leaves Status unset.
          case Enum.TRAYTYPE.NORMAL:
            detailStatus.Status = Resources.UID_DDS_TONER_NORMAL;
            break;
          case Enum.TRAYTYPE.SETPAPER:
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailStatus.VisibleAlert = Visibility.Visible;
            detailStatus.Status = Resources.UID_DDS_TONER_SET_PAPER;
            break;
          case Enum.TRAYTYPE.MANUALFEED:
            detailStatus.Status = Resources.UID_DDS_TONER_SET_PAPER;
            break;
          case Enum.TRAYTYPE.UNKNOWN:
            detailStatus.imgAlert = OEMString.ICON_MESSAGE_ERROR;
            detailStatus.VisibleAlert = Visibility.Visible;
            detailStatus.Status = Resources.UID_MNG_TONER_UNKNOWN;
            break;
        }
        return detailStatus;
      }
      catch (System.Exception ex)
      {
        Logger.WriteError(ex);
        return null;
      }
    }
  }
}
