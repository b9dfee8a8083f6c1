/*
 * Drives one fiscal printer through the TfhkaNet Tfhka object. PrintDocument turns a
 * DocumentReceiver into a fixed run of header, item, footer and payment commands, PrintReport
 * turns a ReportReceiver into at most one report command, and Setup sends maintenance commands.
 * Most commands go through SendCommand, which throws on the first command the printer rejects, so
 * nothing after it in the run is sent. Report and document calls then read the printer's S1
 * counters into the returned sender objects. The isFBTTEnabled field is recomputed from the
 * printer name at the start of each of the three entry points, and then steers the payment codes
 * and the closing "199" command.
 */
using FiscalPrint.Config;
using System;
using System.IO;
using System.Text;
using FiscalPrint.Wrappers;
using TfhkaNet.IF.VE;
using LocalPrinting.Wrappers;
using LocalPrinting.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using FiscalPrint.Printers;
using FiscalPrint.Logger;
using System.Linq;

namespace LocalPrinting.Printers.PP9_Plus
{
    /// <summary>
    /// A single instance keeps one library object plus two flags that the public calls read or
    /// rewrite, so calls on the same instance share that state.
    /// </summary>
    public class PP9_Plus : IPrinter
    {
        /// <summary>
        /// Created once in the constructor; port handling, every command and every status read in
        /// this class go to this one object.
        /// </summary>
        private readonly TfhkaNet.IF.VE.Tfhka _printer;
        /// <summary>
        /// Two-digit day, month and year, used only by the date-range cases in PrintReport.
        /// </summary>
        private const string DATE_FORMAT = "ddMMyy";
        private FiscalPrinterConfigValues _configValues;
        private LocalPrintingConfigValues _localconfigValues;
        /// <summary>
        /// Copied from invoice.send_barcode in SetConfigValues; until that runs it stays false, so
        /// SendFooter prints no barcode.
        /// </summary>
        private bool printBarcode;
        /// <summary>
        /// Rewritten at the start of PrintReport, Setup and PrintDocument from the printer name.
        /// getPaymentCode reads it to choose the foreign-currency table, and SendPaymentMethod
        /// sends "199" at the end when it is true.
        /// </summary>
        private bool isFBTTEnabled;

        /// <summary>
        /// Only creates the library object; no port is opened until OpenPort is called.
        /// </summary>
        public PP9_Plus()
        {
            _printer = new TfhkaNet.IF.VE.Tfhka();
        }

        /// <summary>
        /// Nothing else in this class reads _configValues after this call; only the printBarcode
        /// copy taken here is used later.
        /// </summary>
        public void SetConfigValues(FiscalPrinterConfigValues configValues)
        {
            _configValues = configValues;
            // The cast throws InvalidCastException at run time unless the instance really is
            // LocalPrintingConfigValues.
            _localconfigValues = (LocalPrintingConfigValues)configValues;
            // printBarcode follows each call, so a later call with send_barcode off turns it off.
            printBarcode = _configValues.invoice.send_barcode;
            // Only the log message depends on this branch, since the flag was already set from the
            // same value.
            if(_configValues.invoice.send_barcode)
            {
                LoggerManager.GetInstance().Information("Print Barcode on fiscal Invoice is Enabled");
            }
            else
            {
                LoggerManager.GetInstance().Information("Print Barcode on fiscal Invoice is Disabled");
            }
            
        }

        /// <summary>
        /// Sends at most one report command, chosen by document_type, then always reads the printer
        /// status through GetReportStatus. A document_type that matches no case sends nothing but
        /// still returns a status. Date cases put "0" before each ddMMyy date after a three-letter
        /// prefix, while number cases put two zero-padded seven-character bounds after a two-letter
        /// prefix.
        /// </summary>
        public ReportSender PrintReport(ReportReceiver report)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(report.GetPrinterName());

            // Only the date-range cases assign these, so the default values are never sent.
            DateTime min = new DateTime();
            DateTime max = new DateTime();

            switch (report.document_type)
            {
                // The X and Z reports call the library's own methods rather than SendCommand, so
                // their results are not checked or logged as failures here.
                case "x_report":
                    LoggerManager.GetInstance().Information("PrintXReport()");
                    _printer.PrintXReport();
                    break;
                case "z_report":
                    LoggerManager.GetInstance().Information("PrintZReport()");
                    _printer.PrintZReport();
                    break;
                case "z_report_date_range":
                    // DateTime.Parse follows the current culture and throws FormatException on
                    // text it cannot read, so a bad date stops the report before any command is
                    // sent.
                    min = DateTime.Parse(report.z_report_date_from);
                    max = DateTime.Parse(report.z_report_date_to);
                    LoggerManager.GetInstance().Information("Print Z Report By Date Range");
                    LoggerManager.GetInstance().Information(
                        "SendCommand(Rz0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT) + ")");
                    SendCommand("Rz0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    break;
                case "x_report_date_range":
                    min = DateTime.Parse(report.x_report_date_from);
                    max = DateTime.Parse(report.x_report_date_to);
                    LoggerManager.GetInstance().Information("Print X Report By Date Range");
                    LoggerManager.GetInstance()
                        .Information("SendCommand(Rx0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    SendCommand("Rx0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    break;
                case "z_report_number_range":
                    LoggerManager.GetInstance().Information("Print Z Report By Numbre Range");
                    LoggerManager.GetInstance().Information("SendCommand(RZ" +
                                                            PrinterUtils.LeftPadding(report.z_report_number_from.ToString(), 7,
                                                                '0') +
                                                            PrinterUtils.LeftPadding(report.z_report_number_to.ToString(), 7,
                                                                '0') + ")");
                    // Each bound becomes text left-padded with '0' to seven characters and is
                    // joined after "RZ"; bounds 12 and 345 give "RZ" then "0000012" then
                    // "0000345". The RX, RF, RC and RD cases below use the same layout with their
                    // own prefixes.
                    SendCommand("RZ" +
                                PrinterUtils.LeftPadding(report.z_report_number_from.ToString(), 7, '0') +
                                PrinterUtils.LeftPadding(report.z_report_number_to.ToString(), 7, '0'));
                    break;
                case "x_report_number_range":
                    LoggerManager.GetInstance().Information("Print X Report By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RX" +
                                                            PrinterUtils.LeftPadding(report.x_report_number_from.ToString(), 7,
                                                                '0') +
                                                            PrinterUtils.LeftPadding(report.x_report_number_to.ToString(), 7,
                                                                '0') + ")");
                    SendCommand("RX" +
                                PrinterUtils.LeftPadding(report.x_report_number_from.ToString(), 7, '0') +
                                PrinterUtils.LeftPadding(report.x_report_number_to.ToString(), 7, '0'));
                    break;
                case "reprint_invoice_report_date_range":
                    min = DateTime.Parse(report.reprint_invoice_report_date_from);
                    max = DateTime.Parse(report.reprint_invoice_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Invoice By Date Range");
                    LoggerManager.GetInstance()
                        .Information("SendCommand(Rf0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    SendCommand("Rf0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    break;
                case "reprint_invoice_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Invoice By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RF" +
                                                            PrinterUtils
                                                                .LeftPadding(
                                                                    report.reprint_invoice_report_number_from.ToString(),
                                                                    7, '0') +
                                                            PrinterUtils.LeftPadding(
                                                                report.reprint_invoice_report_number_to.ToString(),
                                                                7, '0') + ")");
                    SendCommand("RF" +
                                PrinterUtils.LeftPadding(report.reprint_invoice_report_number_from.ToString(), 7, '0') +
                                PrinterUtils.LeftPadding(report.reprint_invoice_report_number_to.ToString(), 7, '0'));
                    break;
                case "reprint_credit_memo_report_date_range":
                    min = DateTime.Parse(report.reprint_credit_memo_report_date_from);
                    max = DateTime.Parse(report.reprint_credit_memo_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Credit Memo By Date Range");
                    LoggerManager.GetInstance()
                        .Information("SendCommand(Rc0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    SendCommand("Rc0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    break;
                case "reprint_credit_memo_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Credit Memo By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RC" +
                                                            PrinterUtils.LeftPadding(report.reprint_credit_memo_report_number_from.ToString(),
                                                                7, '0') +
                                                            PrinterUtils.LeftPadding(report.reprint_credit_memo_report_number_to.ToString(), 7,
                                                                '0') + ")");
                    SendCommand("RC" +
                                PrinterUtils
                                    .LeftPadding(report.reprint_credit_memo_report_number_from.ToString(), 7, '0') +
                                PrinterUtils.LeftPadding(report.reprint_credit_memo_report_number_to.ToString(), 7, '0'));
                    break;
                case "reprint_debit_memo_report_date_range":
                    min = DateTime.Parse(report.reprint_debit_memo_report_date_from);
                    max = DateTime.Parse(report.reprint_debit_memo_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Debit Memo By Date Range");
                    LoggerManager.GetInstance()
                        .Information("SendCommand(Rd0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    SendCommand("Rd0" + min.ToString(DATE_FORMAT) + "0" + max.ToString(DATE_FORMAT));
                    break;
                case "reprint_debit_memo_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Debit Memo By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RD" +
                                                            PrinterUtils
                                                                .LeftPadding(report.reprint_debit_memo_report_number_from.ToString(), 7,
                                                                    '0') +
                                                            PrinterUtils.LeftPadding(report.reprint_debit_memo_report_number_to.ToString(), 7,
                                                                '0') + ")");
                    SendCommand("RD" +
                                PrinterUtils.LeftPadding(report.reprint_debit_memo_report_number_from.ToString(), 7, '0') +
                                PrinterUtils.LeftPadding(report.reprint_debit_memo_report_number_to.ToString(), 7, '0'));
                    break;
                case "report_reprint_document_by_taxid":
                    LoggerManager.GetInstance().Information(" Reprint Document by TaxID");
                    LoggerManager.GetInstance().Information(
                        "SendCommand(RK" + report.report_reprint_document_taxid);
                    // Only the command is cut to 40 characters of tax id; the log line above
                    // records the full value.
                    SendCommand(
                        "RK" + PrinterUtils.CutString(report.report_reprint_document_taxid, 40));
                    break;
            }
            // Reached only if the report command did not throw, and also when no case matched.
            return GetReportStatus(report);
        }

        /// <summary>
        /// Sends "S1", then copies the printer's counters and the request's identifying fields into
        /// a new ReportSender. Document counters are left-padded to 8 characters and the daily
        /// closure counter to 4, so a counter of 41 reads "0041" here, while GetInvoiceStatus
        /// reports the counter plus one.
        /// </summary>
        private ReportSender GetReportStatus(ReportReceiver report)
        {
            S1PrinterData s1PrinterData = null;

            ReportSender reportStatus = new ReportSender();
            try
            {
                // SendCmd("S1") is called directly, not through SendCommand, so a false return
                // does not throw here; only exceptions reach the catch blocks below.
                _printer.SendCmd("S1");
                s1PrinterData = _printer.GetS1PrinterData();

                LoggerManager.GetInstance().Information("DailyClosureCounter: " + s1PrinterData.DailyClosureCounter.ToString());
                LoggerManager.GetInstance().Information("RegisteredMachineNumber: " + s1PrinterData.RegisteredMachineNumber);

                reportStatus.SetLastInvoiceNo(PrinterUtils.LeftPadding(s1PrinterData.LastInvoiceNumber.ToString(), 8, '0'));
                reportStatus.SetLastCreditMemoNo(PrinterUtils.LeftPadding(s1PrinterData.LastCreditNoteNumber.ToString(), 8, '0'));
                reportStatus.SetLastDebitMemoNo(PrinterUtils.LeftPadding(s1PrinterData.LastDebitNoteNumber.ToString(), 8, '0'));
                reportStatus.SetLastNonFiscalNo(
                    PrinterUtils.LeftPadding(s1PrinterData.LastNonFiscalDocNumber.ToString(), 8, '0'));
                reportStatus.SetLastClosingNo(PrinterUtils.LeftPadding(s1PrinterData.DailyClosureCounter.ToString(), 4, '0'));
                reportStatus.SetDocumentKey(report.GetDocumentKey());
                reportStatus.SetDocumentUuid(report.GetDocumentUuid());
                reportStatus.SetDocumentName(report.GetDocumentName());
                reportStatus.SetDocumentType(report.GetDocumentType());
                reportStatus.SetPortName(report.GetPortName());
                reportStatus.SetPrinterName(report.GetPrinterName());
                reportStatus.SetPrinterModel(report.GetPrinterModel());
                reportStatus.SetPrinterNo(s1PrinterData.RegisteredMachineNumber);
            }
            catch (TfhkaNet.IF.PrinterException ex)
            {
                LoggerManager.GetInstance().Error("GetReportStatus()");
                LoggerManager.GetInstance().Error("PrinterException");
                LoggerManager.GetInstance().Error("Status_Error: " + _printer.Status_Error);
                LoggerManager.GetInstance().Error("HResult: " + ex.HResult.ToString());
                LoggerManager.GetInstance().Error("Source: " + ex.Source);
                LoggerManager.GetInstance().Error("StackTrace: " + ex.StackTrace);
                LoggerManager.GetInstance().Error("TargetSite: " + ex.TargetSite.ToString());
                // Rethrown as a plain Exception that carries only the message, so callers see
                // neither the PrinterException type nor its stack trace; those details exist only
                // in the log lines above.
                throw new Exception(ex.Message);
            }
            catch (SystemException e)
            {
                // Covers runtime exceptions raised while filling the status, such as
                // NullReferenceException; these are logged more briefly and rethrown as a plain
                // Exception in the same way.
                LoggerManager.GetInstance().Error("GetReportStatus()");
                LoggerManager.GetInstance().Error("SystemException");
                throw new Exception(e.Message);
            }
            
            return reportStatus;
        }

        /// <summary>
        /// Sends the maintenance commands for setup.type and then returns GetSetupStatus, which is
        /// an empty StatusSender in every case. set_time, cut_paper, reset_printer and unknown
        /// types send nothing, and all three reverse types send the same "7" command.
        /// </summary>
        public StatusSender Setup(SetupReceiver setup)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(setup.GetPrinterName());
            switch (setup.type)
            {
                case "memory_status":
                    SendCommand("E");
                    break;
                case "firmware_set_values":

                    // Equals is called on firmware_version, so a null value throws
                    // NullReferenceException, and a version other than "V01" or "V02" sends
                    // nothing.
                    if (setup.firmware_version.Equals("V01"))
                    {
                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        LoggerManager.GetInstance().Information("Set Firmware Version: V01");
                        LoggerManager.GetInstance().Information("Firmware Description: Default NORVIDOR TFHKA_Flags Settings");

                        // Flags go first, then the payment list, then "D". A rejected flag throws
                        // from SendCommand, and the later flags, the payments and "D" are not
                        // sent.
                        var fv1 = new FirmwareVersion01();
                        List<string> lstFlags = fv1.getSupportedFlags();

                        // A fixed half-second pause before the first flag command.
                        Thread.Sleep(500);

                        foreach (string flag in lstFlags)
                        {
                            LoggerManager.GetInstance().Information("Firmware Flag: " + flag);
                            SendCommand(flag);
                            LoggerManager.GetInstance().Information("Firmware Flag: " + flag);
                        }
                        foreach (string pagos in fv1.getPaymentList())
                        {
                            SendCommand(pagos);
                            LoggerManager.GetInstance().Information("Firmware Payment Methods: " + pagos);
                        }

                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        SendCommand("D");
                    }
                    else if (setup.firmware_version.Equals("V02"))
                    {
                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        LoggerManager.GetInstance().Information("Set Firmware Version: V02");
                        LoggerManager.GetInstance().Information("Firmware Description: ENABLE IGTF NORVIDOR TFHKA_Flags Settings");

                        // Same sequence as V01, with both lists taken from FirmwareVersion02.
                        var fv2 = new FirmwareVersion02();
                        List<string> lstFlags = fv2.getSupportedFlags();

                        Thread.Sleep(500);

                        foreach (string flag in lstFlags)
                        {
                            LoggerManager.GetInstance().Information("Firmware Flag: " + flag);
                            SendCommand(flag);
                            LoggerManager.GetInstance().Information("Firmware Flag: " + flag);
                        }
                        foreach (string pagos in fv2.getPaymentList())
                        {
                            SendCommand(pagos);
                            LoggerManager.GetInstance().Information("Firmware Payment Methods: " + pagos);
                        }

                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        SendCommand("D");

                    }

                    break;
                case "firmware_information":

                    LoggerManager.GetInstance().Information("Firmware Version Report");

                    SendCommand("D");
                    break;
                case "get_status":
                    // Path.GetTempPath returns a path ending in a directory separator, so
                    // appending the file name directly gives a full file path.
                    string tempPathDir = Path.GetTempPath();

                    LoggerManager.GetInstance().Information("Temporary Path: " + tempPathDir);

                    // The S3 data is uploaded to that file and read back through GetS3PrinterData.
                    // It is only logged; nothing from it reaches the returned status.
                    _printer.UploadReportCmd("S3", tempPathDir + "StatusS3.txt");
                    S3PrinterData printerInfo = _printer.GetS3PrinterData();
                    foreach (int flag in printerInfo.AllSystemFlags)
                    {
                        LoggerManager.GetInstance().Information("Flag: " + flag);
                    }

                    LoggerManager.GetInstance().Information("Firmware Version: Tax1: " + printerInfo.Tax1);
                    LoggerManager.GetInstance().Information("Firmware Version: Tax2: " + printerInfo.Tax2);
                    LoggerManager.GetInstance().Information("Firmware Version: Tax3: " + printerInfo.Tax3);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax1: " + printerInfo.TypeTax1);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax2: " + printerInfo.TypeTax2);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax3: " + printerInfo.TypeTax3);
                    
                    break;
                case "set_time": break;
                case "open_drawer":
                    SendCommand("0");
                    break;
                case "cut_paper": break;
                case "reverse_invoice":
                    SendCommand("7");
                    break;
                case "reverse_credit_memo":
                    SendCommand("7");
                    break;
                case "reset_printer": break;
                case "reverse_debit_memo":
                    SendCommand("7");
                    break;
                    
            }
            return GetSetupStatus(setup);
        }

        /// <summary>
        /// Ignores its argument and returns a new StatusSender with no fields set.
        /// </summary>
        private StatusSender GetSetupStatus(SetupReceiver document)
        {
            return new StatusSender();
        }

        /// <summary>
        /// Header, items, footer and payment must go out in this order because together they form
        /// one document. The first rejected command throws out of this method, and the remaining
        /// steps and the status read are skipped.
        /// </summary>
        public DocumentSender PrintDocument(DocumentReceiver document)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(document.GetPrinterName());
            LoggerManager.GetInstance().Information("Printer: " + document.GetPrinterName());
            LoggerManager.GetInstance().Information(document.invoice.document_type.ToString());
            SendHeader(document);            
            SendLineContent(document);            
            SendFooter(document);            
            SendPaymentMethod(document);            
            return GetInvoiceStatus(document);
        }

        /// <summary>
        /// Takes the last number of the matching document type from the S1 data. For any other
        /// GetDocumentType value, transactionNo stays null and no document number is set. The
        /// closing number is the closure counter plus one, so a counter of 41 gives "0042", and the
        /// print date is the local clock time.
        /// </summary>
        private DocumentSender GetInvoiceStatus(DocumentReceiver document)
        {
            S1PrinterData s1PrinterData = _printer.GetS1PrinterData();
            DocumentSender result = new DocumentSender();
            string transactionNo = null;
            if (document.GetDocumentType().Equals("invoice"))
            {
                transactionNo = s1PrinterData.LastInvoiceNumber.ToString();
            }
            else if (document.GetDocumentType().Equals("credit_memo"))
            {
                transactionNo = s1PrinterData.LastCreditNoteNumber.ToString();
            }
            else if (document.GetDocumentType().Equals("debit_memo"))
            {
                transactionNo = s1PrinterData.LastDebitNoteNumber.ToString();
            }

            if (transactionNo != null)
            {
                result.SetDocumentNo(PrinterUtils.LeftPadding(transactionNo, 8, '0'));
            }

            result.SetClosingNo(PrinterUtils.LeftPadding((s1PrinterData.DailyClosureCounter + 1).ToString(), 4, '0'));
            result.SetDocumentKey(document.GetDocumentKey());
            result.SetDocumentUuid(document.GetDocumentUuid());
            result.SetDocumentName(document.GetDocumentName());
            result.SetDocumentType(document.GetDocumentType());
            result.SetPortName(document.GetPortName());
            result.SetPrinterName(document.GetPrinterName());
            result.SetPrinterModel(document.GetPrinterModel());
            result.SetPrinterNo(s1PrinterData.RegisteredMachineNumber);
            result.SetPrintDate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return result;
        }

        /// <summary>
        /// The log line runs only if OpenFpCtrl returns without throwing; its result is not checked
        /// here.
        /// </summary>
        public void OpenPort(string port)
        {
            _printer.OpenFpCtrl(port);
            LoggerManager.GetInstance().Information("Port: " + port);
        }

        /// <summary>
        /// The port is closed whether or not the printer still answers.
        /// </summary>
        public void ClosePort()
        {
            _printer.CloseFpCtrl();
            LoggerManager.GetInstance().Information("Port Closed");
        }

        /// <summary>
        /// Nearly every printer command in the class passes through here; the S1 and S3 reads and
        /// the drawer check call the library directly. A false return from SendCmd logs the
        /// library's Estado and Status_Error text and then throws, which ends the current document,
        /// report or setup run.
        /// </summary>
        public void SendCommand(String command)
        {
            
            if (_printer.SendCmd(command))
            {
                LoggerManager.GetInstance().Information("SendCmd(" + command + ")");
            }
            else
            {
                LoggerManager.GetInstance().Information(_printer.Estado);
                LoggerManager.GetInstance().Information(_printer.Status_Error);
                LoggerManager.GetInstance().Error("Error Executing SendCmd(" + command + ")");
                throw new Exception("Error Executing SendCmd(" + command + ")");
            }
            
        }

        /// <summary>
        /// Returns the library's status object as is; no command goes through SendCommand.
        /// </summary>
        public TfhkaNet.IF.PrinterStatus printerStatus() {
            return _printer.GetPrinterStatus();

        }

        #region -- Header --

        /// <summary>
        /// Sends the customer tax id and name, up to nine free header lines and, for credit and
        /// debit memos, the details of the reversed document. The tax id is cut to 38 characters
        /// and the name to 34, both in upper case. Header lines are collected in a fixed order
        /// (address, order reference, warehouse, sales region, description), and empty values are
        /// skipped so the later lines move up.
        /// </summary>
        private void SendHeader(DocumentReceiver invoiceHeader)
        {
            string clientRif = invoiceHeader.invoice.business_partner_tax_id;
            string clientName = invoiceHeader.invoice.business_partner_name;
            string salesOrderNumber = invoiceHeader.invoice.so_reference_no;
            string header = invoiceHeader.invoice.description;
            string vendedor = invoiceHeader.invoice.sales_region_name;
            string documentNo = invoiceHeader.invoice.reversal_document_no;
            String documentDate = invoiceHeader.invoice.reversal_document_date;
            string documentPrinterNo = invoiceHeader.invoice.reversal_fiscal_printer_no;

            SendCommand("iR*" + PrinterUtils.CutString(clientRif, 38).ToUpper());
            SendCommand("iS*" + PrinterUtils.CutString(clientName, 34).ToUpper());
            
            List<string> headerList = new List<string>();

            // The address line needs both region and city; if either is missing that line is left
            // out, while address_1 to address_4 are still added on their own.
            if (!String.IsNullOrEmpty(invoiceHeader.invoice.region_name) && !String.IsNullOrEmpty(invoiceHeader.invoice.city_name))
            {
                headerList.Add("DIRECCION: " + PrinterUtils.GetOnlyValueAndName(invoiceHeader.invoice.region_name + " - " + invoiceHeader.invoice.city_name));
            }
            if (!String.IsNullOrEmpty(invoiceHeader.invoice.address_1))
            {
                headerList.Add(PrinterUtils.GetOnlyValueAndName("- " + invoiceHeader.invoice.address_1));
            }
            if (!String.IsNullOrEmpty(invoiceHeader.invoice.address_2))
            {
                headerList.Add(PrinterUtils.GetOnlyValueAndName("- " + invoiceHeader.invoice.address_2));
            }
            if (!String.IsNullOrEmpty(invoiceHeader.invoice.address_3))
            {
                headerList.Add(PrinterUtils.GetOnlyValueAndName("- " + invoiceHeader.invoice.address_3));
            }
            if (!String.IsNullOrEmpty(invoiceHeader.invoice.address_4))
            {
                headerList.Add(PrinterUtils.GetOnlyValueAndName("- " + invoiceHeader.invoice.address_4));
            }

            if (!String.IsNullOrEmpty(salesOrderNumber))
            {
                headerList.Add("REF. ORDEN: " + PrinterUtils.GetOnlyValueAndName(salesOrderNumber));
            }

            if (!String.IsNullOrEmpty(invoiceHeader.invoice.warehouse_name))
            {
                headerList.Add("ALMACEN: " + PrinterUtils.GetOnlyValueAndName(invoiceHeader.invoice.warehouse_name));
            }

            if (!String.IsNullOrEmpty(vendedor))
            {
                headerList.Add("VENDEDOR: " + PrinterUtils.GetOnlyValueAndName(vendedor));
            }
            if (!String.IsNullOrEmpty(header))
            {
                headerList.Add(PrinterUtils.GetOnlyValueAndName(header));
            }

            SendHeaderText(headerList);
            
            // For any other document type the reversal fields are not sent, even when they are
            // filled in.
            if (invoiceHeader.invoice.document_type.Equals("debit_memo") ||
                invoiceHeader.invoice.document_type.Equals("credit_memo"))
            {
                if (!String.IsNullOrEmpty(documentNo))
                {
                    SendCommand("iF*" + documentNo.ToUpper());
                }

                // Without a reversal date, today's local date is sent as eight digits in ddMMyyyy
                // order. A given date is sent as written, cut to 10 characters and not
                // reformatted.
                if (String.IsNullOrEmpty(documentDate))
                {
                    documentDate = DateTime.Now.ToString("ddMMyyyy");
                    SendCommand("iD*" + documentDate);
                }
                else
                {
                    SendCommand("iD*" + PrinterUtils.CutString(documentDate, 10));
                }

                if (!String.IsNullOrEmpty(documentPrinterNo))
                {
                    SendCommand("iI*" + PrinterUtils.CutString(documentPrinterNo, 14).ToUpper());
                }
            }
        }

        /// <summary>
        /// Sends each entry as "i0", then its 1-based position, then the text cut to 40 characters
        /// in upper case. It stops after the ninth entry, so positions run "i01" to "i09" and later
        /// entries are dropped. An empty list sends nothing.
        /// </summary>
        private void SendHeaderText(List<string> headers)
        {
            if (headers.Count > 0)
            {
                int maxHeaderLine = 9;
                int index = 0;
                foreach (string header in headers)
                {
                    index++;
                    string text = PrinterUtils.CutString(header, 40).ToUpper();


                    SendCommand("i0" + index.ToString() + text);
                    if (index >= maxHeaderLine)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same numbering and limit as SendHeaderText: footer entries also go out as "i01"
        /// to "i09", and anything past the ninth entry is dropped.
        /// </summary>
        private void SendFooterText(List<string> footers)
        {
            if (footers.Count > 0)
            {
                int maxFooterLine = 9;
                int index = 0;
                foreach (string footer in footers)
                {
                    index++;
                    string text = PrinterUtils.CutString(footer, 40).ToUpper();
                    SendCommand("i0" + index.ToString() + text);
                    if (index >= maxFooterLine)
                    {
                        return;
                    }
                }
            }
        }

        #endregion

        #region -- Content --

        /// <summary>
        /// Sends an item command for each line whose price times quantity is above zero. Lines that
        /// total zero are skipped, and lines with a negative total are left for PrintSurcharge,
        /// which sends their sum once in the footer. Each command is the tax prefix from
        /// SetStartingCharacter followed by GetProductData, and a discount command may follow it.
        /// </summary>
        private void SendLineContent(DocumentReceiver document)
        {
            foreach (InvoiceLine invoiceLine in document.lines)
            {
                LoggerManager.GetInstance().Information("Product[" + invoiceLine.product_value + ", Price[" + invoiceLine.product_price.ToString() + "], Price List[" + invoiceLine.product_price_list.ToString() + "], Discount[" + invoiceLine.discount.ToString() + "], Quantity[" + invoiceLine.quantity.ToString() + "], Tax Rate[" + invoiceLine.tax_rate.ToString() + "], Discount Printed[" + document.invoice.discount_printed.ToString() + "]");
                //Solo se Imprimen Lineas con Precio
                if ((invoiceLine.product_price * invoiceLine.quantity) > 0)
                {
                    double productTaxRate = invoiceLine.tax_rate;
                    string startingCharacter = SetStartingCharacter(document, productTaxRate);
                    // The price sent is not product_price itself but the value
                    // GeneralUtils.GetDiscount derives from the list price, price, discount and
                    // the discount_printed flag.
                    double productNetPrice = GeneralUtils.GetDiscount(invoiceLine.product_price_list, invoiceLine.product_price, invoiceLine.discount, document.invoice.discount_printed);
                    String productData = GetProductData(productNetPrice, invoiceLine.quantity, PrinterUtils.GetOnlyAlphanumeric(invoiceLine.product_value), PrinterUtils.GetOnlyAlphanumeric(invoiceLine.product_name));
                    SendCommand(startingCharacter + productData);
                    PrintDiscount(document.invoice.discount_printed, invoiceLine);
                }
            }
        }

        /// <summary>
        /// Sends a line discount only when discount printing is on and both the list price and the
        /// discount are nonzero. A positive discount goes out as "p-" and a negative one as "p+".
        /// The absolute amount is formatted with "##.00", separators are removed and the result is
        /// padded with '0' to four characters: 5 gives "500", 12.5 gives "1250", and 0.5 gives
        /// ".50", then "50".
        /// </summary>
        private void PrintDiscount(bool isPrintDiscount, InvoiceLine invoiceLine)
        {
            if (isPrintDiscount && invoiceLine.product_price_list != 0 && invoiceLine.discount != 0)
            {
                string discountSign = null;
                if (invoiceLine.discount > 0)
                {
                    discountSign = "-";
                }
                else if (invoiceLine.discount < 0)
                {
                    discountSign = "+";
                }
                if (discountSign != null)
                {
                    float lineDiscount = (float)Math.Abs(invoiceLine.discount);
                    // Both "." and "," are removed because ToString follows the current culture's
                    // decimal separator; either way only the digits remain.
                    string discountAmount = PrinterUtils.LeftPadding(lineDiscount.ToString("##.00").Replace(".", "").Replace(",", ""), 4, '0');
                    SendCommand("p" + discountSign + discountAmount);
                }
            }
        }

        /// <summary>
        /// Adds up the absolute totals of all lines whose price times quantity is negative and, if
        /// the sum is nonzero, sends it once as "q+" plus sixteen characters. For example, lines of
        /// −2 × 3 and −1.5 × 1 sum to 7.5, which "{0:.00}" formats as "7.50"; that is sent as "750"
        /// padded with '0'.
        /// </summary>
        private void PrintSurcharge(bool isPrintDiscount, DocumentReceiver document)
        {
            LoggerManager.GetInstance().Information("Punto de Ventas: " + document.invoice.pos_name);

            float totalSurchargeAmount = 0;
            foreach (InvoiceLine invoiceLine in document.lines)
            {
                if (invoiceLine.product_price * invoiceLine.quantity < 0)
                    totalSurchargeAmount = totalSurchargeAmount + Math.Abs((float)invoiceLine.product_price * (float)invoiceLine.quantity);
            }
            if (totalSurchargeAmount != 0)
            {
                string surcharge = PrinterUtils.LeftPadding(string.Format("{0:.00}", totalSurchargeAmount).Replace(".", "").Replace(",", ""), 16, '0');
                SendCommand("q+" + surcharge);
            }
        }

        /// <summary>
        /// Builds up to nine footer lines (item count, sales representative, terminal, then the
        /// note) and sends them. It then sends the optional barcode, the "3" command, any
        /// surcharge, and "w" when the drawer check returns true, in that order.
        /// </summary>
        private void SendFooter(DocumentReceiver document)
        {
            List<string> footers = new List<string>();

            string observation = document.invoice.document_note;
            // Printed with double.ToString, so 3 prints as "3", and a fractional count uses the
            // current culture's decimal separator.
            double totalProductQuantity = document.invoice.products_quantities;
            string vendedor = document.invoice.sales_representative_name;
            string caja = document.invoice.pos_name;

            String salesOrderNumber = document.invoice.so_reference_no;

            if (totalProductQuantity > 0)
            {
                footers.Add("CANT. ARTICULOS: " + totalProductQuantity.ToString());
            }
            if (!String.IsNullOrEmpty(vendedor))
            {
                footers.Add("VENDEDOR: " + PrinterUtils.GetOnlyValueAndName(vendedor));
            }
            if (!String.IsNullOrEmpty(caja))
            {
                footers.Add("TERMINAL: " + PrinterUtils.GetOnlyValueAndName(caja));
            }

            if (!String.IsNullOrEmpty(observation))
            {
                // The note is split into a first piece of 40 characters, kept as is, and later
                // pieces of 38, which get "- " and so still fit in 40.
                String observationText = PrinterUtils.GetOnlyValueAndName(observation);
                // For a 100-character note, the first piece is 40 characters and the remaining 60
                // split into 38 and 22, which become footer lines of 40 and 24 characters once "-
                // " is added. A note shorter than 40 passes null as the remainder, and one of
                // exactly 40 passes an empty string.
                IEnumerable<String> observationList = GeneralUtils.SplitText(observationText, 40).Take(1).Concat(GeneralUtils.SplitText(observationText.Length >= 40 ? observationText.Substring(40) : null, 38));
                // Starts false and turns true once the first piece has been added; every later
                // piece gets the "- " prefix.
                Boolean first = false;
                foreach (String value in observationList)
                {
                    if (first)
                    {
                        footers.Add(PrinterUtils.CutString("- " + value, 40));
                    }
                    else
                    {
                        footers.Add(value);
                        first = true;
                    }
                }
            }

            SendFooterText(footers);

            // The barcode needs both a sales order number and printBarcode from SetConfigValues;
            // the number is cut to 32 characters after the fixed "j211" prefix.
            if (!String.IsNullOrEmpty(salesOrderNumber) && printBarcode)
            {
                SendCommand("j211" + PrinterUtils.CutString(salesOrderNumber, 32));
            }
            

            SendCommand("3");
            
            PrintSurcharge(document.invoice.discount_printed, document);

            // CheckDrawer is called on the library directly, so its result does not pass through
            // SendCommand; "w" is sent only when it returns true.
            if (_printer.CheckDrawer())
            {
                SendCommand("w");
            }
        }

        #endregion

        #region -- Payment --

        /// <summary>
        /// There are three cases. No payments, or none left after grouping, sends the single
        /// command "101". One grouped payment sends one "2" command with its code and amount.
        /// Several grouped payments send one "2" command each, in key order. With grouped payments,
        /// any positive remainder from GetDifferenceAmount is then sent under the "DPM" code, and
        /// "199" follows whenever isFBTTEnabled is true.
        /// </summary>
        private void SendPaymentMethod(DocumentReceiver document)
        {
            int noOfPayments = document.payments.Count;
            LoggerManager.GetInstance().Information("Payment Quantity: " + noOfPayments.ToString());
            if (noOfPayments == 0)
            {
                LoggerManager.GetInstance().Information("A simple payment");
                SendCommand("101");
            }
            else
            {
                // totalAmount and paymentAmount are only logged below; the remainder that is
                // actually sent comes from GetDifferenceAmount.
                double totalAmount = GeneralUtils.CalculateGrandTotal(document);
                double paymentAmount = GeneralUtils.GetTotalPayment(document);
                // The grouping depends on isFBTTEnabled, which PrintDocument has already set for
                // this printer.
                Dictionary<string, PaymentReference> dicPayments = GeneralUtils.GetGroupedPayments(document, isFBTTEnabled);
                int groupedPaymentsCount = dicPayments.Count;
                if (groupedPaymentsCount == 0)
                {
                    SendCommand("101");
                    LoggerManager.GetInstance().Information("No payments... Send a simple payment");
                }
                else
                {
                    if (groupedPaymentsCount == 1)
                    {
                        KeyValuePair<string, PaymentReference> dicPayment = dicPayments.First();
                        PaymentReference paymentReference = dicPayment.Value;
                        // The absolute converted_amount is sent, so a negative grouped amount goes
                        // out as positive.
                        double amount = Math.Abs(paymentReference.converted_amount);
                        string paymentCode = getPaymentCode(paymentReference);
                        // "{0:0.00}" rounds to two decimals, so 1234.5 becomes "1234.50", then
                        // "123450" once separators are removed, and is then padded with '0' to 17
                        // characters.
                        string formatPayment = string.Format("{0:0.00}", amount);
                        formatPayment = PrinterUtils.LeftPadding(formatPayment.Replace(",", "").Replace(".", ""), 17, '0');
                        LoggerManager.GetInstance().Information("A simple payment: " + amount.ToString());
                        SendCommand("2" + paymentCode + formatPayment);
                    }
                    else if (groupedPaymentsCount > 1)
                    {
                        LoggerManager.GetInstance().Information("A Multiple payment");
                        // Ordering by key makes the command order depend only on the keys, not on
                        // the order in which the dictionary was filled.
                        foreach (KeyValuePair<string, PaymentReference> pair in dicPayments.OrderBy(i => i.Key))
                        {
                            PaymentReference paymentReference = pair.Value;
                            double amount = Math.Abs(paymentReference.converted_amount);

                            string paymentCode = getPaymentCode(paymentReference);
                            LoggerManager.GetInstance().Information("Tender Type[" + paymentReference.tender_type_value + "], Currency[" + paymentReference.currency_code + "]");
                            string formatPayment = string.Format("{0:0.00}", amount);
                            formatPayment = PrinterUtils.LeftPadding(formatPayment.Replace(",", "").Replace(".", ""), 17, '0');
                            SendCommand("2" + paymentCode + formatPayment);
                        }
                    }
                    double differenceAmount = GeneralUtils.GetDifferenceAmount(document, isFBTTEnabled);
                    if (differenceAmount > 0)
                    {
                        LoggerManager.GetInstance().Information("Total Amount[" + totalAmount.ToString() + "], Payment Amount[" + paymentAmount.ToString() + "], Difference Amount [" + differenceAmount.ToString() + "]");
                        // A remainder above zero but under 0.01 would format as "0.00", so it is
                        // sent as "1" plus the code, with no amount. Larger remainders go out as a
                        // "2" command with the amount; for example, 3.456 becomes "3.46", then
                        // "346", padded to 17 characters.
                        if (differenceAmount < 0.01)
                        {
                            // With currency "VE" the local table is used, where "DPM" maps to
                            // "10", so this sends "110".
                            SendCommand("1" + getPaymentCode("DPM", "VE"));
                        }
                        else
                        {
                            LoggerManager.GetInstance().Information("differenceAmount: " + differenceAmount.ToString());
                            string rest = string.Format("{0:0.00}", differenceAmount);
                            rest = PrinterUtils.LeftPadding(rest.Replace(",", "").Replace(".", ""), 17, '0');
                            SendCommand("2" + getPaymentCode("DPM", "VE") + rest);
                        }
                    }
                }
            }
            // Runs after every branch, including the ones that send "101".
            if (isFBTTEnabled)
            {
                SendCommand("199");
            }
        }

        #endregion

        #region -- Helper --

        /// <summary>
        /// Maps the document type and the exact tax rate to the prefix of the item command.
        /// Invoices use a single character, credit memos "d" plus a digit and debit memos "`" plus
        /// a digit. Only rates 0, 8, 16 and 22 match; any other rate or document type returns an
        /// empty string, so the item command then starts directly with the price digits. For
        /// example, a credit-memo line at 16 gets "d1".
        /// </summary>
        private string SetStartingCharacter(DocumentReceiver document, double taxRate)
        {
            string startingCharacter = "";
            switch (document.invoice.document_type)
            {
                case "invoice":
                    // Equals compares exactly, so a rate such as 16.0001 left over from rounding
                    // matches none of the cases.
                    if (taxRate.Equals(0))
                        startingCharacter = " ";
                    else if (taxRate.Equals(8))
                        startingCharacter = "\"";
                    else if (taxRate.Equals(16))
                        startingCharacter = "!";
                    else if (taxRate.Equals(22))
                        startingCharacter = "#";
                    break;
                case "credit_memo":
                    if (taxRate.Equals(0))
                        startingCharacter = "d0";
                    else if (taxRate.Equals(8))
                        startingCharacter = "d2";
                    else if (taxRate.Equals(16))
                        startingCharacter = "d1";
                    else if (taxRate.Equals(22))
                        startingCharacter = "d3";
                    break;
                case "debit_memo":
                    if (taxRate.Equals(0))
                        startingCharacter = "`0";
                    else if (taxRate.Equals(8))
                        startingCharacter = "`2";
                    else if (taxRate.Equals(16))
                        startingCharacter = "`1";
                    else if (taxRate.Equals(22))
                        startingCharacter = "`3";
                    break;
            }
            return startingCharacter;
        }

        /// <summary>
        /// Builds the item body. The price (two decimals) and quantity (three decimals) have their
        /// separators removed and are left-padded with '0' to 16 and 17 characters. Then come the
        /// code and the name, each cut to 120 characters, upper-cased and placed between pipes, so
        /// the two fields meet as "||". For example, price 12.5 and quantity 2 give "1250" and
        /// "2000" before padding.
        /// </summary>
        private string GetProductData(double productPrice, double productQuantity, string productValue, string productName)
        {
            StringBuilder result = new StringBuilder();
            string price = string.Format("{0:0.00}", productPrice);
            result.Append(PrinterUtils.LeftPadding(price.Replace(",", "").Replace(".", ""), 16, '0'));
            string quantity = string.Format("{0:0.000}", productQuantity);
            result.Append(PrinterUtils.LeftPadding(quantity.Replace(",", "").Replace(".", ""), 17, '0'));
            result.Append("|").Append(PrinterUtils.CutString(productValue, 120).ToUpper()).Append("|");
            result.Append("|").Append(PrinterUtils.CutString(productName, 120).ToUpper()).Append("|");
            return result.ToString();
        }

        /// <summary>
        /// Passes the tender type and currency code on unchanged.
        /// </summary>
        private string getPaymentCode(PaymentReference paymentReference)
        {
            return getPaymentCode(paymentReference.tender_type_value, paymentReference.currency_code);
        }

        /// <summary>
        /// Picks a two-digit code from the tender type. Currency codes starting with "VE" use the
        /// local table; other currencies use the first foreign table when isFBTTEnabled is true and
        /// the second otherwise. For example, tender "K" gives "07" for a "VE" currency, "22" for
        /// another currency with FBTT on, and "16" with it off. Unknown types fall to each table's
        /// default, "DPM" is listed only in the local table, and a null currencyCode throws
        /// NullReferenceException at StartsWith.
        /// </summary>
        private string getPaymentCode(string paymentType, string currencyCode)
        {
            string paymentCode = "";
            if (!currencyCode.StartsWith("VE"))
            {
                if (isFBTTEnabled)
                {
                    switch (paymentType)
                    {
                        case "X":
                            paymentCode = "20";
                            break;
                        case "K":
                            paymentCode = "22";
                            break;
                        case "D":
                            paymentCode = "21";
                            break;
                        case "A":
                            paymentCode = "21";
                            break;
                        case "P":
                            paymentCode = "23";
                            break;
                        case "Z":
                            paymentCode = "23";
                            break;
                        case "C":
                            paymentCode = "21";
                            break;
                        case "M":
                            paymentCode = "23";
                            break;
                        default:
                            paymentCode = "20";
                            break;
                    }
                }
                else
                {
                    switch (paymentType)
                    {
                        case "X":
                            paymentCode = "15";
                            break;
                        case "K":
                            paymentCode = "16";
                            break;
                        case "D":
                            paymentCode = "15";
                            break;
                        case "A":
                            paymentCode = "17";
                            break;
                        case "P":
                            paymentCode = "18";
                            break;
                        case "Z":
                            paymentCode = "18";
                            break;
                        case "C":
                            paymentCode = "15";
                            break;
                        case "M":
                            paymentCode = "15";
                            break;
                        default:
                            paymentCode = "15";
                            break;
                    }
                }
            }
            else
            {
                switch (paymentType)
                {
                    case "X":
                        paymentCode = "01";
                        break;
                    case "K":
                        paymentCode = "07";
                        break;
                    case "D":
                        paymentCode = "02";
                        break;
                    case "A":
                        paymentCode = "03";
                        break;
                    case "P":
                        paymentCode = "04";
                        break;
                    case "Z":
                        paymentCode = "15";
                        break;
                    case "C":
                        paymentCode = "14";
                        break;
                    case "M":
                        paymentCode = "09";
                        break;
                    case "DPM":
                        paymentCode = "10";
                        break;
                    default:
                        paymentCode = "01";
                        break;
                }
            }

            return paymentCode;
        }
        #endregion
    }
}
