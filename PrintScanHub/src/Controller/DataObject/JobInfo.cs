/*
 * Holds the settings of one job (names, destination and recipient, job type, timing, stapling,
 * port and password) as plain mutable properties. The parameterless constructor gives a print job
 * with empty strings, zero times and no stapling, so no property starts null. The copy constructor
 * produces a separate instance with the same values.
 */
namespace PrintScanHub.Controller.DataObject
{
  public class JobInfo
  {
    public string JobName { get; set; }
    public string Destination { get; set; }
    public string RecipientName { get; set; }
    public string RecipientNumber { get; set; }
    public JMLibJobType JobType { get; set; }
    public long Time { get; set; }  //YYYYMMDDMMHHSS
    public uint DelayedTime { get; set; }  //value min
    public bool Stapler { get; set; }
    public string PortName { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// Needs a non-null source, because a null jobInfo throws NullReferenceException on the first
    /// read. Reassigning a property on the copy afterwards never changes the source object.
    /// </summary>
    public JobInfo(JobInfo jobInfo)
    {
      this.JobName = jobInfo.JobName;
      this.Destination = jobInfo.Destination;
      this.RecipientName = jobInfo.RecipientName;
      this.RecipientNumber = jobInfo.RecipientNumber;
      this.JobType = jobInfo.JobType;
      this.Time = jobInfo.Time;
      this.DelayedTime = jobInfo.DelayedTime;
      this.Stapler = jobInfo.Stapler;
      this.PortName = jobInfo.PortName;
      this.Password = jobInfo.Password;
    }

    public JobInfo()
    {
      this.JobName = "";
      this.Destination = "";
      this.RecipientName = "";
      this.RecipientNumber = "";
      this.JobType = JMLibJobType.JMLibJobType_Print;
      this.Time = 0;
      this.DelayedTime = 0;
      this.Stapler = false;
      this.PortName = "";
      this.Password = "";
    }
  }
}
