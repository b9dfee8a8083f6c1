/*
 * Turns sale documents, report requests and setup requests into text commands for a fiscal printer
 * driven through a single Tfhka object, and reads the printer's counters back into reply objects.
 * PrintReport, Setup and PrintDocument each first recompute isFBTTEnabled from the printer name,
 * and that flag then steers payment-code selection and the closing payment commands. A document
 * goes out as header, item lines, footer and payments, in that fixed order. Every command passes
 * through SendCommand, which throws on the first rejected command, so nothing after a failure in a
 * sequence is sent. SetConfigValues supplies printBarcode, and OpenPort and ClosePort open and
 * close the port of the shared Tfhka instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FiscalPrint.Config;
using FiscalPrint.Logger;
using FiscalPrint.Printers;
using FiscalPrint.Wrappers;
using LocalPrinting.Utils;
using LocalPrinting.Wrappers;
using TfhkaNet.IF;
using TfhkaNet.IF.VE;

namespace LocalPrinting.Printers.HKA_80
{
    public class HKA_80 : IPrinter
    {
        /// <summary>
        /// Created once in the constructor and shared by every method; all commands and status
        /// reads go through this one object.
        /// </summary>
        private Tfhka _printer;
        /// <summary>
        /// Two digits each for day, month and year with no separators, so each formatted date is
        /// six characters.
        /// </summary>
        private const string DATE_FORMAT = "ddMMyy";
        private FiscalPrinterConfigValues _configValues;
        private LocalPrintingConfigValues _localconfigValues;
        /// <summary>
        /// False until SetConfigValues runs; SendFooter reads it to decide whether to send the
        /// barcode command.
        /// </summary>
        private bool printBarcode;
        /// <summary>
        /// Overwritten at the start of PrintReport, Setup and PrintDocument from the printer name.
        /// getPaymentCode, SendPaymentMethod and the GeneralUtils payment helpers read it, so its
        /// value always belongs to the latest request.
        /// </summary>
        private bool isFBTTEnabled;


        /// <summary>
        /// Only builds the Tfhka object; no port is opened until OpenPort is called.
        /// </summary>
        public HKA_80()
        {
            _printer = new Tfhka();
        }

        public void SetConfigValues(FiscalPrinterConfigValues configValues)
        {
            _configValues = configValues;
            // The same config object is also kept typed as LocalPrintingConfigValues; a wrong
            // runtime type fails here with InvalidCastException.
            _localconfigValues = (LocalPrintingConfigValues)configValues;

            // printBarcode follows each config, so a later config with send_barcode false turns it
            // off.
            printBarcode = _configValues.invoice.send_barcode;
            // Logging only; the flag itself was already copied above.
            if (_configValues.invoice.send_barcode)
            {
                LoggerManager.GetInstance().Information("Print Barcode on fiscal Invoice is Enabled");
            } else
            {
                LoggerManager.GetInstance().Information("Print Barcode on fiscal Invoice is Disabled");
            }
        }

        /// <summary>
        /// Maps document_type to at most one command and then always reads the status through
        /// GetReportStatus. An unrecognised type sends nothing but still gets a status reply.
        /// </summary>
        public ReportSender PrintReport(ReportReceiver report)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(report.GetPrinterName());

            // Default DateTime values; they are only read in the date-range cases, after being
            // parsed.
            DateTime reportDateFrom = new DateTime();
            DateTime reportDateTo = new DateTime();
            
            switch (report.document_type)
            {
                case "x_report":
                    LoggerManager.GetInstance().Information("PrintXReport()");
                    _printer.PrintXReport();
                    break;
                case "z_report":
                    LoggerManager.GetInstance().Information("PrintZReport()");
                    _printer.PrintZReport();
                    break;
                case "z_report_date_range":
                    // DateTime.Parse uses the current culture and throws on null or unreadable
                    // text, so a bad date stops the call before any command is sent.
                    reportDateFrom = DateTime.Parse(report.z_report_date_from);
                    reportDateTo = DateTime.Parse(report.z_report_date_to);
                    LoggerManager.GetInstance().Information("Print Z Report By Date Range");
                    LoggerManager.GetInstance().Information("SendCommand(Rz0" + reportDateFrom.ToString(DATE_FORMAT) +
                                                            "0" + reportDateTo.ToString(DATE_FORMAT) + ")");
                    // Layout is prefix, "0", from-date, "0", to-date, which is 2 + 1 + 6 + 1 + 6 =
                    // 16 characters with DATE_FORMAT.
                    SendCommand("Rz0" + reportDateFrom.ToString(DATE_FORMAT) + "0" +
                                reportDateTo.ToString(DATE_FORMAT));
                    break;
                case "x_report_date_range":
                    reportDateFrom = DateTime.Parse(report.x_report_date_from);
                    reportDateTo = DateTime.Parse(report.x_report_date_to);
                    LoggerManager.GetInstance().Information("Print X Report By Date Range");
                    LoggerManager.GetInstance().Information("SendCommand(Rx0" + reportDateFrom.ToString(DATE_FORMAT) +
                                                            "0" + reportDateTo.ToString(DATE_FORMAT));
                    SendCommand("Rx0" + reportDateFrom.ToString(DATE_FORMAT) + "0" +
                                reportDateTo.ToString(DATE_FORMAT));
                    break;
                case "z_report_number_range":
                    LoggerManager.GetInstance().Information("Print Z Report By Numbre Range");
                    LoggerManager.GetInstance().Information("SendCommand(RZ" + report.z_report_number_from.ToString().LeftPadding(7, '0') + report.z_report_number_to.ToString().LeftPadding(7, '0') + ")");
                    // Both range ends are turned into strings and passed through LeftPadding(7,
                    // '0'), then appended to the prefix with no separator between them.
                    SendCommand("RZ" + report.z_report_number_from.ToString().LeftPadding(7, '0') + report.z_report_number_to.ToString().LeftPadding(7, '0'));
                    break;
                case "x_report_number_range":
                    LoggerManager.GetInstance().Information("Print X Report By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RX" + report.x_report_number_from.ToString().LeftPadding(7, '0') + report.x_report_number_to.ToString().LeftPadding(7, '0') + ")");
                    SendCommand("RX" + report.x_report_number_from.ToString().LeftPadding(7, '0') + report.x_report_number_to.ToString().LeftPadding(7, '0'));
                    break;
                case "reprint_invoice_report_date_range":
                    reportDateFrom = DateTime.Parse(report.reprint_invoice_report_date_from);
                    reportDateTo = DateTime.Parse(report.reprint_invoice_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Invoice By Date Range");
                    LoggerManager.GetInstance().Information("SendCommand(Rf0" + reportDateFrom.ToString(DATE_FORMAT) +
                                                            "0" + reportDateTo.ToString(DATE_FORMAT));
                    SendCommand("Rf0" + reportDateFrom.ToString(DATE_FORMAT) + "0" +
                                reportDateTo.ToString(DATE_FORMAT));
                    break;
                case "reprint_invoice_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Invoice By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RF" + report.reprint_invoice_report_number_from.ToString().LeftPadding(7, '0') +
                                                            report.reprint_invoice_report_number_to.ToString().LeftPadding(7, '0') + ")");
                    SendCommand("RF" + report.reprint_invoice_report_number_from.ToString().LeftPadding(7, '0') +
                                report.reprint_invoice_report_number_to.ToString().LeftPadding(7, '0'));
                    break;
                case "reprint_credit_memo_report_date_range":
                    reportDateFrom = DateTime.Parse(report.reprint_credit_memo_report_date_from);
                    reportDateTo = DateTime.Parse(report.reprint_credit_memo_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Credit Memo By Date Range");
                    LoggerManager.GetInstance().Information("SendCommand(Rc0" + reportDateFrom.ToString(DATE_FORMAT) +
                                                            "0" + reportDateTo.ToString(DATE_FORMAT));
                    SendCommand("Rc0" + reportDateFrom.ToString(DATE_FORMAT) + "0" +
                                reportDateTo.ToString(DATE_FORMAT));
                    break;
                case "reprint_credit_memo_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Credit Memo By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RC" + report.reprint_credit_memo_report_number_from.ToString().LeftPadding(7, '0') + report.reprint_credit_memo_report_number_to.ToString().LeftPadding(7, '0') + ")");
                    SendCommand("RC" + report.reprint_credit_memo_report_number_from.ToString().LeftPadding(7, '0') + report.reprint_credit_memo_report_number_to.ToString().LeftPadding(7, '0'));
                    break;
                case "reprint_debit_memo_report_date_range":
                    reportDateFrom = DateTime.Parse(report.reprint_debit_memo_report_date_from);
                    reportDateTo = DateTime.Parse(report.reprint_debit_memo_report_date_to);
                    LoggerManager.GetInstance().Information(" Reprint Debit Memo By Date Range");
                    LoggerManager.GetInstance().Information("SendCommand(Rd0" + reportDateFrom.ToString(DATE_FORMAT) +
                                                            "0" + reportDateTo.ToString(DATE_FORMAT));
                    SendCommand("Rd0" + reportDateFrom.ToString(DATE_FORMAT) + "0" +
                                reportDateTo.ToString(DATE_FORMAT));
                    break;
                case "reprint_debit_memo_report_number_range":
                    LoggerManager.GetInstance().Information(" Reprint Debit Memo By Number Range");
                    LoggerManager.GetInstance().Information("SendCommand(RD" + report.reprint_debit_memo_report_number_from.ToString().LeftPadding(7, '0') + report.reprint_debit_memo_report_number_to.ToString().LeftPadding(7, '0') + ")");
                    SendCommand("RD" + report.reprint_debit_memo_report_number_from.ToString().LeftPadding(7, '0') +
                                report.reprint_debit_memo_report_number_to.ToString().LeftPadding(7, '0'));
                    break;
                case "report_reprint_document_by_taxid":
                    LoggerManager.GetInstance().Information(" Reprint Document by TaxID");
                    LoggerManager.GetInstance().Information("SendCommand(RK" + report.report_reprint_document_taxid);
                    // The tax id is cut to 40 characters before it is sent, while the log line
                    // above shows the uncut value.
                    SendCommand("RK" + PrinterUtils.CutString(report.report_reprint_document_taxid, 40));
                    break;
            }

            // Runs for every document_type, including ones that matched no case.
            return GetReportStatus(report);
        }

        /*
         * Obtiene el último documento impreso
         */
        private ReportSender GetReportStatus(ReportReceiver report)
        {
            // Sends "S1" and then reads the parsed S1 data. Invoice, credit, debit and non-fiscal
            // counters are padded to width 8 and the closing counter to width 4. The remaining
            // fields are copied from the request.
            S1PrinterData vS1PrinterData = null;
            ReportSender reportSender = new ReportSender();
            try
            {
                _printer.SendCmd("S1");
                vS1PrinterData = _printer.GetS1PrinterData();
                LoggerManager.GetInstance().Information("DailyClosureCounter: " + vS1PrinterData.DailyClosureCounter);
                LoggerManager.GetInstance().Information("RegisteredMachineNumber: " + vS1PrinterData.RegisteredMachineNumber);

                reportSender.SetLastInvoiceNo(vS1PrinterData.LastInvoiceNumber.ToString().LeftPadding(8, '0'));
                reportSender.SetLastCreditMemoNo(vS1PrinterData.LastCreditNoteNumber.ToString().LeftPadding(8, '0'));
                reportSender.SetLastDebitMemoNo(vS1PrinterData.LastDebitNoteNumber.ToString().LeftPadding(8, '0'));
                reportSender.SetLastNonFiscalNo(vS1PrinterData.LastNonFiscalDocNumber.ToString().LeftPadding(8, '0'));
                // The counter is reported as read here, while GetInvoiceStatus reports it plus
                // one.
                reportSender.SetLastClosingNo(vS1PrinterData.DailyClosureCounter.ToString().LeftPadding(4, '0'));
                reportSender.SetDocumentKey(report.GetDocumentKey());
                reportSender.SetDocumentUuid(report.GetDocumentUuid());
                reportSender.SetDocumentName(report.GetDocumentName());
                reportSender.SetDocumentType(report.GetDocumentType());
                reportSender.SetPortName(report.GetPortName());
                reportSender.SetPrinterName(report.GetPrinterName());
                reportSender.SetPrinterModel(report.GetPrinterModel());
                reportSender.SetPrinterNo(vS1PrinterData.RegisteredMachineNumber);
            }
            catch (PrinterException exception)
            {
                LoggerManager.GetInstance().Error("GetReportStatus()");
                LoggerManager.GetInstance().Error("PrinterException");
                LoggerManager.GetInstance().Error("Status_Error: " + _printer.Status_Error);
                LoggerManager.GetInstance().Error("HResult: " + exception.HResult);
                LoggerManager.GetInstance().Error("Source: " + exception.Source);
                LoggerManager.GetInstance().Error("StackTrace: " + exception.StackTrace);
                LoggerManager.GetInstance().Error("TargetSite: " + exception.TargetSite);
                // Rethrown as a plain Exception carrying only the message, so callers lose the
                // PrinterException type. Its details survive only in the log lines above.
                throw new Exception(exception.Message);
            }
            catch (SystemException exception) { 
                LoggerManager.GetInstance().Error("GetReportStatus()");
                LoggerManager.GetInstance().Error("SystemException");
                throw new Exception(exception.Message);
            }

            return reportSender;
        }

        /// <summary>
        /// Most setup types map to a single command. The three reverse types all send "7", and
        /// cut_paper, set_time, reset_printer and unknown types send nothing. The reply is always
        /// the empty StatusSender from GetSetupStatus.
        /// </summary>
        public StatusSender Setup(SetupReceiver setup)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(setup.GetPrinterName());

            switch (setup.type)
            {
                case "memory_status":
                    SendCommand("E");
                    break;
                case "reverse_credit_memo":
                    SendCommand("7");
                    break;
                case "firmware_set_values":
                    // string.Equals is ordinal and case-sensitive, and a null firmware_version
                    // throws here. Any version other than "V01" or "V02" sends no command.
                    if (setup.firmware_version.Equals("V01"))
                    {
                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        LoggerManager.GetInstance().Information("Set Firmware Version: V01");
                        LoggerManager.GetInstance().Information("Firmware Description: Default setting for fiscal Printer based on IxdeZo definition witout FBTT");
                        FirmwareVersion01 firmwareVersion01 = new FirmwareVersion01();
                        List<string> listFirmwareFlags = firmwareVersion01.getSupportedFlags();
                        // Waits half a second before the first flag command.
                        Thread.Sleep(500);
                        // Flag commands go out first and payment commands second, each in list
                        // order. A rejected command throws from SendCommand, and the commands sent
                        // before it stay applied.
                        foreach (string  cmd in listFirmwareFlags)
                        {
                            LoggerManager.GetInstance().Information("Firmware Flag: " + cmd);
                            SendCommand(cmd);
                            LoggerManager.GetInstance().Information("Firmware Flag: " + cmd);
                        }

                        foreach (string  paymentCmd in firmwareVersion01.getPaymentList())
                        {
                            SendCommand(paymentCmd);
                            LoggerManager.GetInstance().Information("Firmware Payment Methods: " + paymentCmd);
                        }

                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        // The "D" command is sent after all flag and payment commands.
                        SendCommand("D");
                    }
                    else if (setup.firmware_version.Equals("V02"))
                    {
                        // Same sequence as V01, but the flag and payment lists come from
                        // FirmwareVersion02.
                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        LoggerManager.GetInstance().Information("Set Firmware Version: V02");
                        LoggerManager.GetInstance().Information("Firmware Description: Enable FBTT for fiscal Printer based on IxdeZo definition");
                        FirmwareVersion02 firmwareVersion02 = new FirmwareVersion02();
                        List<string> listFirmwareFlags = firmwareVersion02.getSupportedFlags();
                        Thread.Sleep(500);
                        foreach (string cmd in listFirmwareFlags)
                        {
                            LoggerManager.GetInstance().Information("Firmware Flag: " + cmd);
                            SendCommand(cmd);
                            LoggerManager.GetInstance().Information("Firmware Flag: " + cmd);
                        }

                        foreach (string paymentCmd in firmwareVersion02.getPaymentList())
                        {
                            SendCommand(paymentCmd);
                            LoggerManager.GetInstance().Information("Firmware Payment Methods: " + paymentCmd);
                        }

                        LoggerManager.GetInstance().Information("Firmware Version Report Before Update Values");
                        SendCommand("D");
                    }
                    break;
                case "get_status":
                    // Path.GetTempPath returns a path ending in a directory separator, so
                    // appending the file name directly forms a valid path.
                    var tempPath = Path.GetTempPath();
                    LoggerManager.GetInstance().Information("Temporary Path: " + tempPath);
                    _printer.UploadReportCmd("S3", tempPath+"StatusS3.txt");
                    // The S3 values are only logged; nothing from them reaches the returned
                    // StatusSender.
                    S3PrinterData vS3PrinterData = _printer.GetS3PrinterData();
                    foreach (int flag in vS3PrinterData.AllSystemFlags)
                    {
                        LoggerManager.GetInstance().Information("Flag: " + flag);
                    }

                    LoggerManager.GetInstance().Information("Firmware Version: Tax1: " + vS3PrinterData.Tax1);
                    LoggerManager.GetInstance().Information("Firmware Version: Tax2: " + vS3PrinterData.Tax2);
                    LoggerManager.GetInstance().Information("Firmware Version: Tax3: " + vS3PrinterData.Tax3);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax1: " + vS3PrinterData.TypeTax1);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax2: " + vS3PrinterData.TypeTax2);
                    LoggerManager.GetInstance().Information("Firmware Version: TypeTax3: " + vS3PrinterData.TypeTax3);
                    break;
                case "open_drawer":
                    SendCommand("0");
                    break;
                case "cut_paper":
                    break;
                case "reverse_invoice":
                    SendCommand("7");
                    break;
                case "reverse_debit_memo":
                    SendCommand("7");
                    break;
                case "firmware_information":
                    LoggerManager.GetInstance().Information("Firmware Version Report");
                    SendCommand("D");
                    break;
                case "set_time":
                    break;
                case "reset_printer":
                    break;
            }

            return GetSetupStatus(setup);
        }

        /// <summary>
        /// Ignores its argument and returns a new, empty StatusSender.
        /// </summary>
        private StatusSender GetSetupStatus(SetupReceiver document)
        {
            return new StatusSender();
        }

        /// <summary>
        /// Sends the header, item lines, footer and payments in that order, then builds the reply
        /// from the printer counters. An exception in any step leaves the later steps unsent and no
        /// reply is built.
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

        private DocumentSender GetInvoiceStatus(DocumentReceiver document)
        {
            // Reads S1 data without sending "S1" in this method.
            S1PrinterData vS1PrinterData  = _printer.GetS1PrinterData();
            DocumentSender invoice = new DocumentSender();
            string documentNumber = null;
            // Only "invoice", "credit_memo" and "debit_memo" pick a counter. Any other type leaves
            // the document number unset on the reply.
            if (document.GetDocumentType().Equals("invoice"))
            {
                documentNumber = vS1PrinterData.LastInvoiceNumber.ToString();
            } else if (document.GetDocumentType().Equals("credit_memo")){
                documentNumber = vS1PrinterData.LastCreditNoteNumber.ToString();
            } else if (document.GetDocumentType().Equals("debit_memo")){
                documentNumber = vS1PrinterData.LastDebitNoteNumber.ToString();
            }
            if (documentNumber != null)
            {
                invoice.SetDocumentNo(documentNumber.LeftPadding(8, '0'));
            }
            // Reports the closing counter plus one, so a counter of 41 becomes "42" before
            // LeftPadding(4, '0').
            invoice.SetClosingNo((vS1PrinterData.DailyClosureCounter+1).ToString().LeftPadding(4, '0'));
            invoice.SetDocumentKey(document.GetDocumentKey());
            invoice.SetDocumentUuid(document.GetDocumentUuid());
            invoice.SetDocumentName(document.GetDocumentName());
            invoice.SetDocumentType(document.GetDocumentType());
            invoice.SetPortName(document.GetPortName());
            invoice.SetPrinterName(document.GetPrinterName());
            invoice.SetPrinterModel(document.GetPrinterModel());
            invoice.SetPrinterNo(vS1PrinterData.RegisteredMachineNumber);
            // The print date comes from the local clock at reply time, not from the printer.
            invoice.SetPrintDate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            return invoice;
        }

        public void OpenPort(string port)
        {
            _printer.OpenFpCtrl(port);
            LoggerManager.GetInstance().Information("Port: " + port);
        }

        public void ClosePort()
        {
            // The port is closed whether or not the printer still answers.
            _printer.CloseFpCtrl();
            LoggerManager.GetInstance().Information("Port Closed");
        }

        /// <summary>
        /// Every command in this class goes through here. A false result from SendCmd is logged
        /// together with Estado and Status_Error and then thrown, which stops the calling sequence
        /// at the first rejected command.
        /// </summary>
        public void SendCommand(string command)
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
        /// Returns the library's status object without reading or changing any field of this class.
        /// </summary>
        public PrinterStatus printerStatus()
        {
            return _printer.GetPrinterStatus();
        }

        /// <summary>
        /// Sends the tax id and client name, each cut to 40 characters and upper-cased, and then up
        /// to nine header text lines. For credit and debit memos it also sends the reversal
        /// reference commands.
        /// </summary>
        private void SendHeader(DocumentReceiver invoiceHeader)
        {
            var tax_number = invoiceHeader.invoice.business_partner_tax_id;
            var business_name = invoiceHeader.invoice.business_partner_name;
            var so_no = invoiceHeader.invoice.so_reference_no;
            var comment = invoiceHeader.invoice.description;
            var seller_name = invoiceHeader.invoice.sales_region_name;

            var reversal_document_no = invoiceHeader.invoice.reversal_document_no;
            var reversal_document_date = invoiceHeader.invoice.reversal_document_date;
            var reversal_fiscal_printer_no = invoiceHeader.invoice.reversal_fiscal_printer_no;

            SendCommand("iR*" + PrinterUtils.CutString(tax_number, 40).ToUpper()); //RIF
            SendCommand("iS*" + PrinterUtils.CutString(business_name, 40).ToUpper()); //Client Name

            var headers = new List<string>();

            // The address line is added only when both region and city are present; either one
            // alone is dropped.
            if (!string.IsNullOrEmpty(invoiceHeader.invoice.region_name) && !string.IsNullOrEmpty(invoiceHeader.invoice.city_name))
            {
                headers.Add("DIRECCION: " + (invoiceHeader.invoice.region_name + " - " + invoiceHeader.invoice.city_name).GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(invoiceHeader.invoice.address_1))
            {
                headers.Add(("- " + invoiceHeader.invoice.address_1).GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(invoiceHeader.invoice.address_2))
            {
                headers.Add(("- " + invoiceHeader.invoice.address_2).GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(invoiceHeader.invoice.address_3))
            {
                headers.Add(("- " + invoiceHeader.invoice.address_3).GetOnlyValueAndName());
            }
            if (!string.IsNullOrEmpty(invoiceHeader.invoice.address_4))
            {
                headers.Add(("- " + invoiceHeader.invoice.address_4).GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(so_no))
            {
                headers.Add("REF. ORDEN: " + so_no.GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(invoiceHeader.invoice.warehouse_name))
            {
                headers.Add("ALMACEN: " + invoiceHeader.invoice.warehouse_name.GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(seller_name))
            {
                headers.Add("VENDEDOR: " + seller_name.GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(comment)) 
            {
                headers.Add(comment.GetOnlyValueAndName());
            }

            SendHeaderText(headers);
            

            // Equals on document_type throws if it is null.
            if (invoiceHeader.invoice.document_type.Equals("debit_memo") || invoiceHeader.invoice.document_type.Equals("credit_memo"))
            {
                if (!string.IsNullOrEmpty(reversal_document_no))
                {
                    SendCommand("iF*" + reversal_document_no.ToUpper());
                }


                // Memos always get an "iD*" command. A missing date is replaced by today's date in
                // ddMMyyyy, which is eight digits, not the six of DATE_FORMAT.
                if (string.IsNullOrEmpty(reversal_document_date))
                {
                    reversal_document_date = DateTime.Now.ToString("ddMMyyyy");
                    SendCommand("iD*" + reversal_document_date);
                } else
                {
                    SendCommand("iD*" + reversal_document_date);
                }

                
                if (!string.IsNullOrEmpty(reversal_fiscal_printer_no)) {
                    // The printer number is cut to 14 characters.
                    SendCommand("iI*" + PrinterUtils.CutString(reversal_fiscal_printer_no, 14).ToUpper());
                }
            }

        }

        /// <summary>
        /// Numbers lines from 1 and sends each as "i0" plus the number plus the text, cut to 40
        /// characters and upper-cased. After the ninth line it returns, so a tenth line and any
        /// after it are dropped.
        /// </summary>
        private void SendHeaderText(List<string> headers)
        {
            if (headers.Count > 0)
            {
                int count = 9;
                int i = 0;
                foreach (string headerLine in headers)
                {
                    i++;
                    string header = (headerLine.CutString(40)).ToUpper();
                    SendCommand("i0" + i + header);
                    if (i >= count)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same "i0" numbering from 1 to 9 as SendHeaderText, so footer lines go out with
        /// the same prefixes as header lines; it also drops lines after the ninth.
        /// </summary>
        private void SendFooterText(List<string> footers)
        {
            if (footers.Count > 0)
            {
                int count = 9;
                int i = 0;
                foreach (string footerLine in footers)
                {
                    i++;
                    string footer = (footerLine.CutString(40)).ToUpper();
                    SendCommand("i0" + i + footer);
                    if (i >= count)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only lines whose price times quantity is positive are printed. Zero-total lines are
        /// skipped, and negative-total lines are left for PrintSurcharge, which sums them after the
        /// footer.
        /// </summary>
        private void SendLineContent(DocumentReceiver document)
        {

            foreach (InvoiceLine invoiceLine in document.lines)
            {
                LoggerManager.GetInstance().Information("Product[" + invoiceLine.product_value
                    + ", Price[" + invoiceLine.product_price
                    + "], Price List[" + invoiceLine.product_price_list
                    + "], Discount[" + invoiceLine.discount
                    + "], Quantity[" + invoiceLine.quantity
                    + "], Tax Rate[" + invoiceLine.tax_rate
                    + "], Discount Printed[" + document.invoice.discount_printed + "]"
                );
                if (invoiceLine.product_price * invoiceLine.quantity > 0)
                {
                    double taxRate = invoiceLine.tax_rate;
                    string startingCharacter = SetStartingCharacter(document, taxRate);
                    // The value returned by GetDiscount is what GetProductData formats as the item
                    // price.
                    double discount = GeneralUtils.GetDiscount(invoiceLine.product_price_list, invoiceLine.product_price,
                        invoiceLine.discount, document.invoice.discount_printed);

                    string productData = GetProductData(discount, invoiceLine.quantity, invoiceLine.product_value.GetOnlyValueAndName(), invoiceLine.product_name.GetOnlyValueAndName());

                    SendCommand(startingCharacter + productData);
                    // The discount command for an item is sent immediately after that item's
                    // command.
                    PrintDiscount(document.invoice.discount_printed, invoiceLine);
                }
            }
        }

        /// <summary>
        /// Sends a discount only when printing is enabled and both list price and discount are
        /// nonzero. A positive discount gets "-" and a negative one "+".
        /// </summary>
        private void PrintDiscount(bool isPrintDiscount, InvoiceLine invoiceLine)
        {
            if (isPrintDiscount && invoiceLine.product_price_list != 0 && invoiceLine.discount != 0)
            {
                string sign = null;
                if (invoiceLine.discount > 0)
                {
                    sign = "-";
                }
                else if (invoiceLine.discount < 0)
                {
                    sign = "+";
                }

                if (sign != null)
                {
                    float lineDiscount = Math.Abs((float)invoiceLine.discount);
                    // Formats with "##.00" and strips the separators, so 12.5 gives "12.50" and
                    // then "1250", and 5 gives "5.00" and then "500", before LeftPadding(4, '0').
                    // Values of 100 or more give five digits.
                    string discount = lineDiscount.ToString("##.00").Replace(".", "").Replace(",", "").LeftPadding(4, '0');

                    SendCommand("p" + sign + discount);
                }
            }
        }

        /// <summary>
        /// Sums the absolute totals of lines with a negative price times quantity. For example,
        /// price -2.5 and quantity 2 add 5.00, which is sent as "q+" plus "500" passed through
        /// LeftPadding(16, '0'). When the sum is zero, no command is sent.
        /// </summary>
        private void PrintSurcharge(bool isPrintDiscount, DocumentReceiver document)
        {
            LoggerManager.GetInstance().Information("Punto de Ventas: " + document.invoice.pos_name);
            float surcharge = 0;
            foreach (InvoiceLine invoiceLine in document.lines)
            {
                if (invoiceLine.product_price * invoiceLine.quantity < 0)
                {
                    surcharge += Math.Abs((float)invoiceLine.product_price * (float)invoiceLine.quantity);
                }
            }

            if (surcharge != 0)
            {
                // The ".00" format drops a leading zero, so 0.5 becomes ".50" and then "50" before
                // padding.
                string data = ($"{surcharge:.00}").Replace(".", "").Replace(",", "").LeftPadding(16, '0');
                SendCommand("q+" + data);
            }
        }

        /// <summary>
        /// Builds the footer lines and sends them, then the optional barcode, then "3", then the
        /// surcharge. It opens the drawer only when CheckDrawer returns true.
        /// </summary>
        private void SendFooter(DocumentReceiver document)
        {
            List<string> footers = new List<string>();
            string comment = document.invoice.document_note;
            double items_quantity = document.invoice.products_quantities;
            string sales_rep = document.invoice.sales_representative_name;
            string pos_name = document.invoice.pos_name;
            string so_reference_no = document.invoice.so_reference_no;

            

            // The count uses the default double formatting, so 3 prints as "3" and 2.5 as "2.5"
            // with the current culture's decimal separator.
            if (items_quantity > 0)
            {
                footers.Add("CANT. ARTICULOS: " + items_quantity);
            }

            if (!string.IsNullOrEmpty(sales_rep))
            {
                footers.Add("VENDEDOR: " + sales_rep.GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(pos_name))
            {
                footers.Add("TERMINAL: " + pos_name.GetOnlyValueAndName());
            }

            if (!string.IsNullOrEmpty(comment))
            {
                // A long note is split into a first piece of 40 characters and later pieces of 38,
                // each of which gets a "- " prefix and so still fits in 40.
                var commentText = comment.GetOnlyValueAndName();
                var commentList = GeneralUtils.SplitText(commentText, 40).Take(1).Concat(GeneralUtils.SplitText(commentText.Length >= 40 ? commentText.Substring(40) : null, 38));
                var hasSeparator = false;
                // The first piece is added as it is; every later piece gets the "- " prefix and is
                // cut to 40 characters.
                foreach (var commentCut in commentList)
                {
                    if (hasSeparator)
                    {
                        footers.Add(("- " + commentCut).CutString(40));
                    }
                    else
                    {
                        footers.Add(commentCut);
                        hasSeparator = true;
                    }
                }

            }
            SendFooterText(footers);

            // A barcode is sent only when printBarcode is set and an order reference exists; the
            // reference is cut to 32 characters.
            if (!string.IsNullOrEmpty(so_reference_no) && printBarcode)
            {
                SendCommand("j211" + so_reference_no.CutString(32));
            }

            // Sent after all footer text and the barcode, and before the surcharge and drawer
            // commands.
            SendCommand("3");
            PrintSurcharge(document.invoice.discount_printed, document);
            if (_printer.CheckDrawer())
            {
                SendCommand("w"); //Cajón de dinero
            }
        }

        /// <summary>
        /// With no payments, or no groups after grouping, it sends "101". Otherwise it sends one
        /// "2" + code + amount command per group and then covers any remaining difference. When
        /// FBTT is enabled it sends "199" at the end in every case.
        /// </summary>
        private void SendPaymentMethod(DocumentReceiver document) 
        {
            int payment_quantity = document.payments.Count;
            LoggerManager.GetInstance().Information("Payment Quantity: " + payment_quantity);
            if (payment_quantity == 0)
            {
                LoggerManager.GetInstance().Information("A simple payment");
                SendCommand("101");
            } else
            {
                // These two totals are only used in the difference log line.
                double grandTotalAmount = GeneralUtils.CalculateGrandTotal(document);
                double paymentAmount = GeneralUtils.GetTotalPayment(document);
                

                Dictionary<string, PaymentReference> groupedPayments = GeneralUtils.GetGroupedPayments(document, isFBTTEnabled);
                var groupedPaymentsSize = groupedPayments.Count;
                if (groupedPaymentsSize == 0)
                {
                    SendCommand("101");
                    LoggerManager.GetInstance().Information("No payments... Send a simple payment");
                }
                else
                {
                    if (groupedPaymentsSize == 1)
                    {
                        var firstPair = groupedPayments.First();
                        PaymentReference paymentReference = firstPair.Value;

                        double convertedAmount = Math.Abs(paymentReference.converted_amount);
                        string code = getPaymentCode(paymentReference);
                        // Negative amounts are made positive first. Then 1234.5 becomes "1234.50"
                        // and then "123450", before LeftPadding(17, '0').
                        string formatPayment = $"{convertedAmount:0.00}";
                        formatPayment = formatPayment.Replace(",", "").Replace(".", "").LeftPadding(17, '0');
                        LoggerManager.GetInstance().Information("A simple payment: " + convertedAmount);
                        SendCommand("2" + code + formatPayment);
                    }
                    else if (groupedPaymentsSize > 1)
                    {
                        LoggerManager.GetInstance().Information("A Multiple payment");
                        // Groups are sent in ascending key order under the default string
                        // comparer, regardless of the order GeneralUtils returned them in.
                        foreach (KeyValuePair<string, PaymentReference> pair in groupedPayments.OrderBy(i => i.Key))
                        {
                            PaymentReference paymentReference = pair.Value;

                            double convertedAmount = Math.Abs(paymentReference.converted_amount);
                            string code = getPaymentCode(paymentReference);
                            LoggerManager.GetInstance().Information("Tender Type["
                                            + paymentReference.tender_type_value + "], Currency[" + paymentReference.currency_code + "]");
                            string formatPayment = $"{convertedAmount:0.00}";
                            formatPayment = formatPayment.Replace(",", "").Replace(".", "").LeftPadding(17, '0');
                            SendCommand("2" + code + formatPayment);
                        }
                    }

                    double differenceAmount = GeneralUtils.GetDifferenceAmount(document, isFBTTEnabled);
                    // A difference of zero or less sends no further payment command.
                    if (differenceAmount > 0)
                    {
                        LoggerManager.GetInstance().Information("Total Amount[" + grandTotalAmount
                            + "], Payment Amount[" + paymentAmount
                            + "], Difference Amount [" + differenceAmount + "]");
                        // Below one cent, the command is "1" plus the code with no amount, e.g.
                        // "110". A larger value such as 3.456 rounds to "3.46" and is sent as "2"
                        // + "10" + "346" after padding.
                        if (differenceAmount < 0.01)
                        {
                            SendCommand("1" + getPaymentCode("DPM", "VE"));
                        }
                        else
                        {
                            LoggerManager.GetInstance().Information("differenceAmount: " + differenceAmount);
                            string rest = $"{differenceAmount:0.00}";
                            rest = rest.Replace(",", "").Replace(".", "").LeftPadding(17, '0');
                            SendCommand("2" + getPaymentCode("DPM", "VE") + rest);
                        }
                    }
                }
            }

            if (isFBTTEnabled)
            {
                SendCommand("199");
            }
        }

        /// <summary>
        /// Chooses the item command prefix from the document type and tax rate. Rates are compared
        /// with exact double equality, so 16.0 matches but 15.999 does not, and an unmatched rate
        /// or type returns "". In that case the command starts directly with the price digits.
        /// </summary>
        private string SetStartingCharacter(DocumentReceiver document, double taxRate)
        {
            string control = "";
            switch (document.invoice.document_type)
            {
                case "invoice":
                    if (taxRate.Equals(0))
                    {
                        control = " ";
                    } else
                    {
                        if (taxRate.Equals(8))
                        {
                            control = "\"";
                        } else if (taxRate.Equals(16))
                        {
                            control = "!";
                        } else if (taxRate.Equals(22))
                        {
                            control = "#";
                        }
                    }
                    break;
                // The memo prefixes end in a digit: rate 0 gives 0, 16 gives 1, 8 gives 2, and 22
                // gives 3.
                case "credit_memo":
                    if (taxRate.Equals(0))
                    {
                        control = "d0";
                    }
                    else
                    {
                        if (taxRate.Equals(8))
                        {
                            control = "d2";
                        }
                        else if (taxRate.Equals(16))
                        {
                            control = "d1";
                        }
                        else if (taxRate.Equals(22))
                        {
                            control = "d3";
                        }
                    }
                    break;
                case "debit_memo":
                    if (taxRate.Equals(0))
                    {
                        control = "`0";
                    }
                    else
                    {
                        if (taxRate.Equals(8))
                        {
                            control = "`2";
                        }
                        else if (taxRate.Equals(16))
                        {
                            control = "`1";
                        }
                        else if (taxRate.Equals(22))
                        {
                            control = "`3";
                        }
                    }
                    break;
            }

            return control;
        }

        /// <summary>
        /// The price is formatted with two decimals and the quantity with three, both with
        /// separators removed and left-padded to 16 and 17. So 10.5 and 2 become "1050" and "2000"
        /// before padding. These are followed by the code, cut to 20, and the name, cut to 127,
        /// each upper-cased and wrapped in "|", which puts "||" between them.
        /// </summary>
        private string GetProductData(double productPrice, double productQuantity, string productValue, string productName)
        {
            var sb = new StringBuilder();
            string price = $"{productPrice:0.00}";
            // Both "," and "." are removed because the format uses the current culture's decimal
            // separator.
            sb.Append(price.Replace(",", "").Replace(".", "").LeftPadding(16, '0'));
            string quantity = $"{productQuantity:0.000}";
            sb.Append(quantity.Replace(",", "").Replace(".", "").LeftPadding(17, '0'));
            sb.Append("|").Append(productValue.CutString(20).ToUpper()).Append("|");
            sb.Append("|").Append(productName.CutString(127).ToUpper()).Append("|");
            return sb.ToString();
        }

        /// <summary>
        /// Forwards the tender type and currency code from the payment reference to the overload
        /// below.
        /// </summary>
        private string getPaymentCode(PaymentReference paymentReference)
        {
            return getPaymentCode(paymentReference.tender_type_value, paymentReference.currency_code);
        }

        /// <summary>
        /// Currencies whose code starts with "VE" use one table. Other currencies use one of two
        /// tables depending on isFBTTEnabled. A type missing from a table gets that table's
        /// default, and "DPM" has its own entry only in the "VE" table. A null currency code throws
        /// on StartsWith.
        /// </summary>
        private string getPaymentCode(string paymentType, string currencyCode)
        {
            string control = "";
            if (!currencyCode.StartsWith("VE"))
            {
                if (isFBTTEnabled)
                {
                    switch (paymentType)
                    {
                        case "X":
                            control = "20";
                            break;
                        case "K":
                            control = "22";
                            break;
                        case "D":
                            control = "21";
                            break;
                        case "A":
                            control = "21";
                            break;
                        case "P":
                            control = "23";
                            break;
                        case "Z":
                            control = "23";
                            break;
                        case "C":
                            control = "21";
                            break;
                        case "M":
                            control = "23";
                            break;
                        default:
                            control = "20";
                            break;
                    }
                } else
                {

                    switch (paymentType)
                    {
                        case "X":
                            control = "15";
                            break;
                        case "K":
                            control = "16";
                            break;
                        case "D":
                            control = "15";
                            break;
                        case "A":
                            control = "17";
                            break;
                        case "P":
                            control = "18";
                            break;
                        case "Z":
                            control = "18";
                            break;
                        case "C":
                            control = "15";
                            break;
                        case "M":
                            control = "15";
                            break;
                        default:
                            control = "15";
                            break;
                    }

                }
            } else
            {
                switch (paymentType)
                {
                    case "X":
                        control = "01";
                        break;
                    case "K":
                        control = "07";
                        break;
                    case "D":
                        control = "02";
                        break;
                    case "A":
                        control = "03";
                        break;
                    case "P":
                        control = "04";
                        break;
                    case "Z":
                        control = "15";
                        break;
                    case "C":
                        control = "14";
                        break;
                    case "M":
                        control = "09";
                        break;
                    case "DPM":
                        control = "10";
                        break;
                    default:
                        control = "01";
                        break;
                }
            }

            return control;
        }
    }
}
