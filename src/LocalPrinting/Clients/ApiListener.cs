/*
 * Turns a keyed UTF-8 JSON payload into a request object, carries it out on a fiscal printer or a
 * Windows printer, and returns the response object instead of sending it anywhere. GetWrapper
 * picks the wrapper type from the key. ProcessDocument then dispatches on that runtime type, saves
 * invoices and printer responses through the database singleton, opens and closes the printer
 * port, and prints PDFs through a temporary file. SetPrinterConfigValues must be called first,
 * because ProcessDocument reads the config and the printer manager it creates. Exceptions in the
 * main body come back as an ErrorSender instead of propagating.
 */
using FiscalPrint.Config;
using FiscalPrint.DataBases;
using FiscalPrint.Logger;
using FiscalPrint.Printers;
using FiscalPrint.Wrappers;
using KafkaQueue.Clients;
using KafkaQueue.Implementations;
using LocalPrinting.Clients;
using LocalPrinting.Printers;
using LocalPrinting.Utils;
using LocalPrinting.Wrappers;
using Newtonsoft.Json;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace LocalPrinting.Clients
{
    public class ApiListener
    {
        /// <summary>
        /// Both fields are set only by SetPrinterConfigValues and stay null until then.
        /// </summary>
        private LocalPrintingConfigValues _configValues;
        private PrinterManager _printerManager;

        /// <summary>
        /// Decodes value as UTF-8 JSON and deserializes it into the wrapper type whose name matches
        /// key exactly, case-sensitive, out of four names. It stamps the key on the object and logs
        /// one identifying field. Any other key is logged as an error and returns null, which
        /// ProcessDocument then answers as an unsupported type.
        /// </summary>
        public IReceiverWrapper GetWrapper(string key, byte[] value)
        {
            string buffer = Encoding.UTF8.GetString(value);

            IReceiverWrapper document = null;

            if (key.Equals("fiscal_printer_document"))
            {
                DocumentReceiver docItem = JsonConvert.DeserializeObject<DocumentReceiver>(buffer);
                docItem.SetDocumentKey(key);
                LoggerManager.GetInstance().Information("Document: " + docItem.invoice.document_no);
                document = docItem;
            }
            else if (key.Equals("fiscal_printer_report"))
            {
                ReportReceiver reportItem = JsonConvert.DeserializeObject<ReportReceiver>(buffer);
                reportItem.SetDocumentKey(key);
                LoggerManager.GetInstance().Information("Report: " + reportItem.document_type);
                document = reportItem;
            }
            else if (key.Equals("fiscal_printer_setup"))
            {
                SetupReceiver setupItem = JsonConvert.DeserializeObject<SetupReceiver>(buffer);
                setupItem.SetDocumentKey(key);
                LoggerManager.GetInstance().Information("Setup: " + setupItem.type);
                document = setupItem;
            }
            else if (key.Equals("print_queue_document"))
            {
                PDFDocument pdfItem = JsonConvert.DeserializeObject<PDFDocument>(buffer);
                pdfItem.SetDocumentKey(key);
                LoggerManager.GetInstance().Information("Document: " + pdfItem.GetDocumentName());
                document = pdfItem;
            }
            else LoggerManager.GetInstance().Error("Unsupported type: " + key);

            return document;
        }

        /// <summary>
        /// Runs one request and returns the response object for the caller to serialize. invoiceId
        /// starts at -1, so an error record saved in the catch block still has an id when the
        /// failure happens before SaveInvoice or for non-invoice requests. printer is declared
        /// outside the try so that both catch and finally can close its port.
        /// </summary>
        public ISenderWrapper ProcessDocument(IReceiverWrapper document)
        {
            int invoiceId = -1;
            ISenderWrapper auditResponse = null;

            IPrinter printer = null;

            try
            {
                if (typeof(DocumentReceiver).IsInstanceOfType(document))
                {
                    DocumentReceiver receiver = (DocumentReceiver)document;

                    // The invoice is saved before the printed check runs, so it is stored even
                    // when printing is skipped.
                    invoiceId = DatabaseManager.GetInstance().SaveInvoice(receiver);

                    // Prints when the uuid has no printed record, or when force_printing asks for
                    // a reprint anyway.
                    if (!DatabaseManager.GetInstance().IsPrintedInvoice(receiver.invoice.document_uuid) || receiver.invoice.force_printing)
                    {//check if must force printing
                        // The printer name is validated before any port is opened. The model then
                        // picks the printer implementation, and the port name goes through the
                        // manager's validation before the port is opened.
                        GeneralUtils.ValidatePrinter(receiver.GetPrinterName());

                        printer = _printerManager.GetPrinter(receiver.GetPrinterModel());

                        printer.OpenPort(_printerManager.GetValidPortName(receiver.GetPortName()));

                        DocumentSender sender = printer.PrintDocument(receiver);

                        // A null result skips the database record and leaves auditResponse null.
                        if (sender != null)
                        {
                            DatabaseManager.GetInstance().SavePrinterResponse(PrinterResponse.GetInstance()
                                .WithIsError(false)
                                .WithInvoiceId(invoiceId)
                                .WithLastDocumentNo(sender.GetDocumentNo())
                                .WithPrinterName(sender.GetPrinterName())
                                .WithPrintDate(sender.GetPrintDate())
                                .WithFiscalPrinterNo(sender.GetPrinterNo())
                                .WithResult("Ok"));

                        // The reply topic defaults to the configured server queue name plus
                        // "-response", e.g. queue "print" gives "print-response". A topic already
                        // set by the printer is kept.
                        if(sender.GetTopicName() == null) sender.SetTopicName(_configValues.GetServerQueueName() + "-response");

                        auditResponse = sender;
                    }
                    }
                    else
                    {
                        // An already printed uuid without force_printing is answered with an
                        // ErrorSender instead of being printed twice.
                        LoggerManager.GetInstance().Warning("Document " + receiver.invoice.document_uuid + " already printed");

                        ErrorSender error = new ErrorSender();
                        error.SetError("Document " + receiver.invoice.document_uuid + " already printed");
                        auditResponse = error;
                    }
                }
                else if (typeof(ReportReceiver).IsInstanceOfType(document))
                {
                    ReportReceiver report = (ReportReceiver)document;

                    GeneralUtils.ValidatePrinter(report.GetPrinterName());

                    printer = _printerManager.GetPrinter(report.GetPrinterModel());

                    printer.OpenPort(_printerManager.GetValidPortName(report.GetPortName()));

                    ReportSender sender = printer.PrintReport(report);

                    if (sender.GetTopicName() == null) sender.SetTopicName(_configValues.GetServerQueueName() + "-response");

                    auditResponse = sender;
                }
                else if (typeof(SetupReceiver).IsInstanceOfType(document))
                {
                    SetupReceiver setup = (SetupReceiver)document;

                    LoggerManager.GetInstance().Information("Port: " + setup.GetPortName());

                    // Printer-name validation is skipped only for firmware_set_values. Every other
                    // type, including a null type, is validated.
                    if(setup.type == null || !setup.type.Equals("firmware_set_values"))
                        GeneralUtils.ValidatePrinter(setup.GetPrinterName());

                    printer = _printerManager.GetPrinter(setup.GetPrinterModel());

                    printer.OpenPort(_printerManager.GetValidPortName(setup.GetPortName()));

                    StatusSender sender = printer.Setup(setup);

                    LoggerManager.GetInstance().Information("Setup Type[" + setup.type +
                        "], Printer Name[" + setup.GetPrinterName() +
                        "], Firmware Version[" + setup.firmware_version + "]");

                    // After a firmware_set_values setup, the printer is recorded with its name
                    // used as both serial number and name, plus the firmware version from the
                    // request.
                    if (setup.type != null && setup.type.Equals("firmware_set_values"))
                    {
                        DatabaseManager.GetInstance().SavePrinter(FiscalPrint.Printers.Printer.GetInstance()
                                .WithSerialNo(setup.GetPrinterName())
                                .WithName(setup.GetPrinterName())
                                .WithFirmwareVersion(setup.firmware_version));
                    }
                    if (sender.GetTopicName() == null) sender.SetTopicName(_configValues.GetServerQueueName() + "-response");

                    auditResponse = sender;
                }
                else if (typeof(PDFDocument).IsInstanceOfType(document))
                {
                    PDFDocument pdfItem = (PDFDocument)document;

                    LoggerManager.GetInstance().Information("Document To Print = {"+pdfItem.GetDocumentName()+"}");
                    LoggerManager.GetInstance().Information("Printer Name = {" + pdfItem.GetPortName() + "}");

                    string b64_document_value = pdfItem.GetDocument();
                    string printer_name = pdfItem.GetPortName();
                    // Strips the listed punctuation and accented letters before the name becomes a
                    // file name, e.g. "Factura: Año (1).pdf" becomes "Factura Ao 1.pdf".
                    string document_name = Regex.Replace(pdfItem.GetDocumentName(), "[+^:,&áàäéèëíìïóòöúùñÁÀÄÉÈËÍÌÏÓÒÖÚÙÜÑçÇ$()]", "");

                    LoggerManager.GetInstance().Information(document_name);

                    String tempPath = System.IO.Path.GetTempPath();
                    // The cleaned name is resolved inside the temp folder. A name that would land
                    // outside it, or an empty one, throws and is returned as an error.
                    String filePath = ResolveFileInFolder(tempPath, document_name);

                    using (var fileStream = File.Create(filePath))
                    {
                        // The payload is base64. Invalid input throws a FormatException, which the
                        // catch block handles like any other failure.
                        byte[] bytes = Convert.FromBase64String(b64_document_value);
                        // Write to the file
                        fileStream.Write(bytes, 0, bytes.Length);
                    }

                    // Load the PDF file and create a new PrintDocument to print it
                    using (Patagames.Pdf.Net.PdfDocument pdfDocument = Patagames.Pdf.Net.PdfDocument.Load(filePath))
                    using (PrintDocument printDocument = new Patagames.Pdf.Net.Controls.WinForms.PdfPrintDocument(pdfDocument))
                    {
                        // StandardPrintController prints without showing a progress dialog.
                        PrintController printController = new StandardPrintController();
                        printDocument.PrintController = printController;
                        // An empty or missing port name leaves the system default printer
                        // selected.
                        if (!string.IsNullOrEmpty(printer_name)) printDocument.PrinterSettings.PrinterName = printer_name;

                        printDocument.Print();
                    }
                    // The temp file is removed only after the using blocks have released it.
                    File.Delete(filePath);

                    BaseSender sender = new BaseSender();
                    // The response carries the full temp path of the printed file as its document
                    // name.
                    sender.SetDocumentName(filePath);

                    auditResponse = sender;
                }
                else
                {
                    // Also reached for null input, such as an unknown key from GetWrapper, because
                    // IsInstanceOfType(null) is false.
                    LoggerManager.GetInstance().Error("Unsupported type");

                    ErrorSender error = new ErrorSender();
                    error.SetError("Unsupported type");
                    auditResponse = error;
                }

                return auditResponse;
            }
            catch (Exception exc)
            {
                // The failure is stored with IsError true and the current invoiceId, which is -1
                // unless SaveInvoice had already returned.
                DatabaseManager.GetInstance().SavePrinterResponse(PrinterResponse.GetInstance()
                                .WithIsError(true)
                                .WithInvoiceId(invoiceId)
                                .WithResult(exc.Message));

                LoggerManager.GetInstance().Error(exc.Message);
                LoggerManager.GetInstance().Error(exc.StackTrace);
                try
                {
                    // The port is closed here and printer is set to null so the finally block does
                    // not close it a second time. A failure while closing is only logged.
                    if (printer != null) printer.ClosePort();
                }
                catch (Exception e1)
                {
                    LoggerManager.GetInstance().Error(e1.Message);
                }
                printer = null;

                ErrorSender error = new ErrorSender();
                error.SetError(exc.Message);
                auditResponse = error;

                return auditResponse;
            }
            finally
            {
                // On the normal path this is the only ClosePort call. It runs after the return
                // statements above as well.
                if (printer != null) printer.ClosePort();
            }
        }

        /// <summary>
        /// Must run before ProcessDocument. It replaces the config and builds a new PrinterManager
        /// from it.
        /// </summary>
        public void SetPrinterConfigValues(LocalPrintingConfigValues configValues)
        {
            _configValues = configValues;
            _printerManager = new PrinterManager(_configValues);
        }

        /// <summary>
        /// Returns the absolute path of fileName inside baseFolder. The base gets a trailing
        /// separator so that a sibling folder sharing its prefix fails the case-insensitive
        /// StartsWith test, e.g. base C:\Temp rejects C:\Temp2\a.pdf. A name with .. segments or a
        /// rooted path that resolves outside the base throws. An empty name that resolves to the
        /// base itself throws too.
        /// </summary>
        private static string ResolveFileInFolder(string baseFolder, string fileName)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length == basePath.Length)
                throw new Exception("Invalid document name: " + fileName);
            return fullPath;
        }
    }
}
