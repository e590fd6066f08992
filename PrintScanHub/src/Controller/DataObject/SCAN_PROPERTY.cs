/*
 * Exposes fixed scan options through one static entry point holding KIND and RESOLUTION. Each is a
 * tree of single-field classes, so callers write, for instance,
 * SCAN_PROPERTY.RESOLUTION.DPI_300.NAME to get "300". Resolutions carry only a display string,
 * while scan kinds pair a display name with an integer VALUE.
 */
namespace PrintScanHub.Controller.DataObject
{
  public static class SCAN_PROPERTY
  {
    public static KIND KIND = new KIND();
    public static RESOLUTION RESOLUTION = new RESOLUTION();
  }

  public class RESOLUTION
  {
    public DPI_200 DPI_200 = new DPI_200();
    public DPI_300 DPI_300 = new DPI_300();
    public DPI_400 DPI_400 = new DPI_400();
    public DPI_500 DPI_500 = new DPI_500();
    public DPI_600 DPI_600 = new DPI_600();
  }

  public class DPI_200
  {
    public readonly string NAME = "200";
  }
  public class DPI_300
  {
    public readonly string NAME = "300";
  }
  public class DPI_400
  {
    public readonly string NAME = "400";
  }
  public class DPI_500
  {
    public readonly string NAME = "500";
  }
  public class DPI_600
  {
    public readonly string NAME = "600";
  }


  public class KIND
  {
    public FLATBED FLATBED = new FLATBED();
    public FEEDER_ONE_PAGE FEEDER_ONE_PAGE = new FEEDER_ONE_PAGE();
    public FEEDER_TWO_PAGE FEEDER_TWO_PAGE = new FEEDER_TWO_PAGE();
  }

  /// <summary>
  /// VALUE does not follow declaration order: the one-sided feeder is 1, flatbed is 2 and the
  /// two-sided feeder is 3. Code that compares against a numeric setting must therefore use VALUE,
  /// not position.
  /// </summary>
  public class FLATBED
  {
    public readonly string NAME = "Flatbed";
    public readonly int VALUE = 2;
  }
  public class FEEDER_ONE_PAGE
  {
    public readonly string NAME = "Feeder (Scan one side)";
    public readonly int VALUE = 1;
  }
  public class FEEDER_TWO_PAGE
  {
    public readonly string NAME = "Feeder (Scan both side)";
    public readonly int VALUE = 3;
  }
}
