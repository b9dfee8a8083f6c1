/*
 * Keeps a single shared record of a print job's outcome: invoice id, error flag, result text,
 * printer name and number, last document number and print date. GetInstance creates it on first
 * use. Every With method writes into that one object and returns it, so calls can be chained. A
 * field set for one job stays until it is overwritten.
 */
using System.IO.Ports;

namespace FiscalPrint.Printers
{
  public class PrinterResponse
  {
    private static PrinterResponse instance;

    private int invoiceId;
    /// <summary>
    /// Stays false until WithIsError sets it, since bool fields default to false.
    /// </summary>
    private bool isError;
    private string result;
    private string printerName;
    private string lastDocumentNo;
    private string fiscalPrinterNo;
    private string printDate;

    /// <summary>
    /// Lazily creates the shared response; later calls return the same object rather than a fresh
    /// one per job.
    /// </summary>
    public static PrinterResponse GetInstance()
    {
      if (instance == null)
      {
        instance = new PrinterResponse();
      }
      return instance;
    }

    public int GetInvoiceId()
    {
      return invoiceId;
    }

    public bool IsError()
    {
      return isError;
    }

    public string GetResult()
    {
      return result;
    }

    public string GetPrinterName()
    {
      return printerName;
    }

    public string GetLastDocumentNo()
    {
      return lastDocumentNo;
    }

    public string GetFiscalPrinterNo()
    {
      return fiscalPrinterNo;
    }

    public string GetPrintDate()
    {
      return printDate;
    }

    public PrinterResponse WithInvoiceId(int invoiceId)
    {
      this.invoiceId = invoiceId;
      return this;
    }

    public PrinterResponse WithIsError(bool isError)
    {
      this.isError = isError;
      return this;
    }

    public PrinterResponse WithResult(string result)
    {
      this.result = result;
      return this;
    }

    public PrinterResponse WithPrinterName(string printerName)
    {
      this.printerName = printerName;
      return this;
    }

    public PrinterResponse WithLastDocumentNo(string lastDocumentNo)
    {
      this.lastDocumentNo = lastDocumentNo;
      return this;
    }

    public PrinterResponse WithFiscalPrinterNo(string fiscalPrinterNo)
    {
      this.fiscalPrinterNo = fiscalPrinterNo;
      return this;
    }

    public PrinterResponse WithPrintDate(string printDate)
    {
      this.printDate = printDate;
      return this;
    }

  }
}
