/*
 * Contract for a fiscal printer driver: configure it, open and close its port, send raw commands,
 * and print documents or reports or run setup.
 */
using FiscalPrint.Config;
using FiscalPrint.Wrappers;

namespace FiscalPrint.Printers
{
    public interface IPrinter
    {
        void SetConfigValues(FiscalPrinterConfigValues configValues);
        ReportSender PrintReport(ReportReceiver report);
        StatusSender Setup(SetupReceiver setup);
        DocumentSender PrintDocument(DocumentReceiver document);
        void OpenPort(string port);
        void ClosePort();

        void SendCommand(string command);
    }
}
