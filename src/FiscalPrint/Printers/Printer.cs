/*
 * Keeps one process-wide printer record (id, name, serial number, firmware version) that is
 * created on first request and filled in through chained setters that return the same object.
 */
using System.IO.Ports;

namespace FiscalPrint.Printers
{
  public class Printer
  {
    private static Printer instance;

    private long printerId;
    private string name;
    private string serialNo;
    private string firmwareVersion;

    /// <summary>
    /// Creates the instance lazily on the first call; every later call returns that same object, so
    /// values set by one caller are seen by all.
    /// </summary>
    public static Printer GetInstance()
    {
      if (instance == null)
      {
        instance = new Printer();
      }
      return instance;
    }

    public long GetPrinterId()
    {
      return printerId;
    }

    public string GetName()
    {
      return name;
    }

    public string GetSerialNo()
    {
      return serialNo;
    }

    public string GetFirmwareVersion()
    {
      return firmwareVersion;
    }

    public Printer WithPrinterId(long printerId)
    {
      this.printerId = printerId;
      return this;
    }

    public Printer WithFirmwareVersion(string firmwareVersion)
    {
      this.firmwareVersion = firmwareVersion;
      return this;
    }



    public Printer WithName(string name)
    {
      this.name = name;
      return this;
    }



    public Printer WithSerialNo(string serialNo)
    {
      this.serialNo = serialNo;
      return this;
    }

  }
}
