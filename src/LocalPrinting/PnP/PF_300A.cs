/*
 * Drives one fiscal printer model through the PnPDriverLoader singleton. It opens and closes the
 * port, prints invoices and credit memos, runs X and Z reports, and handles setup actions.
 * PrintDocument follows a fixed path: sendHeader opens the document, sendLineContent sends each
 * line, sendFooter collects footer text and closes the document, and GetInvoiceStatus reads the
 * printer's status back. Most driver calls return a code that is logged through ConvertErrorCode
 * and then passed to ValidateError with a context message. The FBTT flag is recomputed from the
 * printer name at the start of each public print, report or setup call.
 */
using FiscalPrint.Config;
using FiscalPrint.Logger;
using FiscalPrint.Printers;
using FiscalPrint.Wrappers;
using LocalPrinting.Printers;
using LocalPrinting.Utils;
using LocalPrinting.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LocalPrinting.PnP
{
    public class PF_300A : IPrinter
    {

        private LocalPrintingConfigValues _configValues;

        /// <summary>
        /// Each of PrintDocument, PrintReport and Setup sets this from the printer name first, so
        /// sendFooter sees the value for the document being printed.
        /// </summary>
        private Boolean isFBTTEnabled;

        private List<String> completeError = new List<String>();

        /// <summary>
        /// The cast requires the local printing subclass. Any other FiscalPrinterConfigValues
        /// throws InvalidCastException, while null is stored as null.
        /// </summary>
        public void SetConfigValues(FiscalPrinterConfigValues configValues)
        {
            _configValues = (LocalPrintingConfigValues)configValues;
        }

        /// <summary>
        /// The closing result is only logged and is not passed to ValidateError.
        /// </summary>
        public void ClosePort()
        {
            String resultCode = PnPDriverLoader.GetInstance().ClosePort();
            String resultMessage = PnPUtils.ConvertErrorCode(resultCode);

            LoggerManager.GetInstance().Information("Closing Port: " + resultCode + " " + resultMessage);
        }

        /// <summary>
        /// The port name is reduced to its digits before the driver sees it, so "COM3" becomes "3".
        /// The result is logged first and then handed to ValidateError, so the log holds it
        /// whatever ValidateError does.
        /// </summary>
        public void OpenPort(String port)
        {
            port = PrinterUtils.GetNumericOnly(port);
            LoggerManager.GetInstance().Information("Converted Port: " + port);
            String resultCode = PnPDriverLoader.GetInstance().OpenPort(port);
            String resultMessage = PnPUtils.ConvertErrorCode(resultCode);

            LoggerManager.GetInstance().Information("Openning Port " + port + ": " + resultCode + " " + resultMessage);
            PnPUtils.ValidateError(resultCode, "Openning Port " + port + ": " + resultCode+" "+resultMessage);
        }

        /// <summary>
        /// Header, lines and footer must run in this order. The header opens the fiscal or return
        /// document, the lines go into it, and the footer sends the closing commands. The status is
        /// read only afterwards, so its document and closing numbers are the ones the printer
        /// reports after closing.
        /// </summary>
        public DocumentSender PrintDocument(DocumentReceiver document)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(document.GetPrinterName());

            LoggerManager.GetInstance().Information("Printer: " + document.GetPrinterName());
            LoggerManager.GetInstance().Information(document.invoice.document_type.ToString());
            LoggerManager.GetInstance().Information("Printing : [ " + document.invoice.document_type + " ]");

            sendHeader(document);
            sendLineContent(document);
            sendFooter(document);

            return GetInvoiceStatus(document);
        }

        /// <summary>
        /// Builds the reply for a printed document. The printer's counters come from a fresh N
        /// status request, and the other fields are copied from the incoming document so that the
        /// caller can match the reply to its request.
        /// </summary>
        private DocumentSender GetInvoiceStatus(DocumentReceiver document)
        {
            DocumentSender sender = new DocumentSender();

            PnPDriverLoader.GetInstance().LoadStatus(PnPUtils.STATUS_REQUEST_N);
            // The status is a comma-separated list. Index 3 holds the printer status, 9 the
            // document number and 11 the closing number. Fewer than 12 fields throw
            // IndexOutOfRangeException, and a non-integer field 3 makes Convert.ToInt32 throw
            // FormatException.
            String[] lastStatus = PnPDriverLoader.GetInstance().GetLastResult().Split(',');

            LoggerManager.GetInstance().Information(lastStatus + "");

            sender.SetDocumentNo(lastStatus[9]);
            sender.SetClosingNo(lastStatus[11]);

            sender.AddValue("printer_status", lastStatus[3]);
            // printer_status_complete holds the whole split array, not a joined string.
            sender.AddValue("printer_status_complete", lastStatus);
            sender.AddValue("printer_status_message", PnPUtils.GetPrinterMessage(Convert.ToInt32(lastStatus[3])));

            LoggerManager.GetInstance().Information(sender.GetValue("printer_status") + "");
            LoggerManager.GetInstance().Information(sender.GetValue("printer_status_complete") + "");
            LoggerManager.GetInstance().Information(sender.GetValue("printer_status_message") + "");


            sender.SetDocumentKey(document.GetDocumentKey());
            sender.SetDocumentUuid(document.GetDocumentUuid());
            sender.SetDocumentName(document.GetDocumentName());
            sender.SetDocumentType(document.GetDocumentType());
            sender.SetPortName(document.GetPortName());
            sender.SetPrinterName(document.GetPrinterName());
            sender.SetPrinterModel(document.GetPrinterModel());

            // Reads the driver's last result again, with no command sent in between, and stores
            // the whole text as the printer number.
            String printerStatusNo = PnPDriverLoader.GetInstance().GetLastResult();
            sender.SetPrinterNo(printerStatusNo);

            return sender;
        }

        /// <summary>
        /// The tax ID and name are stripped of accents and symbols, cut to 12 and 38 characters,
        /// and uppercased. A null tax ID or name makes CutString return null, and ToUpper then
        /// throws NullReferenceException.
        /// </summary>
        private void sendHeader(DocumentReceiver document)
        {
            String rif = PrinterUtils.CutString(PrinterUtils.GetOnlyValueAndName(document.invoice.business_partner_tax_id), 12).ToUpper();
            String name = PrinterUtils.CutString(PrinterUtils.GetOnlyValueAndName(document.invoice.business_partner_name), 38).ToUpper();

            // Only invoice and credit_memo open a document on the printer. debit_memo is logged as
            // unsupported, and any other type matches no case, so in both cases the lines that
            // follow are sent with no document opened here.
            switch (document.invoice.document_type)
            {
                case "invoice":
                    LoggerManager.GetInstance().Information("OpenFiscalDocument: TaxID[" + rif + "], Name[" + name + "]");
                    PnPUtils.ValidateError(PnPDriverLoader.GetInstance().OpenFiscalDocument(name, rif), "OpenFiscalDocument TaxID[" + rif + "], Name[" + name + "]");
                    break;
                case "credit_memo":
                    // A credit memo is stamped with the current local time: eight digits of day,
                    // month and year, and four digits of 24-hour hours and minutes, so 14:05
                    // becomes "1405".
                    String emissionDate = DateTime.Now.ToString("ddMMyyyy");
                    String emissionTime = DateTime.Now.ToString("HHmm");
                    // The reversed document number and the printer name are each cut to 11
                    // characters for OpenReturn.
                    String invoiceReference = PrinterUtils.CutString(PrinterUtils.GetOnlyValueAndName(document.invoice.reversal_document_no), 11).ToUpper();
                    String printerName = PrinterUtils.CutString(PrinterUtils.GetOnlyValueAndName(document.printer_name), 11).ToUpper();

                    LoggerManager.GetInstance().Information("OpenReturn: TaxID[" + rif + "], Name[" + name + "], Reversal Document No[" + document.invoice.reversal_document_no + "], Printer Name[" + printerName + "], reversal Document Date[" + emissionDate + "], Reversal Document Time[" + emissionTime + "]");

                    PnPUtils.ValidateError(PnPDriverLoader.GetInstance().OpenReturn(name, rif, invoiceReference, printerName, emissionDate, emissionTime), "OpenReturn: TaxID[" + rif + "], Name[" + name + "], Reversal Document No[" + document.invoice.reversal_document_no + "], Printer Name[" + printerName + "], reversal Document Date[" + emissionDate + "], Reversal Document Time[" + emissionTime + "]");
                    break;
                case "debit_memo":
                    LoggerManager.GetInstance().Information("Unsupported Debit Memo");
                    break;
            }
        }


        /// <summary>
        /// Each line's text is the code, name and description joined by single spaces, skipping
        /// empty parts: code "A1", an empty name and description "RED" give "A1 RED". If all three
        /// are empty and the code is null, the text stays null and ToUpper throws.
        /// </summary>
        private void sendLineContent(DocumentReceiver document)
        {
            LoggerManager.GetInstance().Information("sendLineContent");
            foreach (InvoiceLine line in document.lines)
            {

                String code = PrinterUtils.GetOnlyValueAndName(line.product_value);
                String name = PrinterUtils.GetOnlyValueAndName(line.product_name);
                String description = PrinterUtils.GetOnlyValueAndName(line.line_description);

                String productAndDescription = code;

                if (!String.IsNullOrEmpty(name))
                {
                    if (!String.IsNullOrEmpty(productAndDescription))
                    {
                        productAndDescription += " ";
                    }
                    productAndDescription += name;
                }

                if (!String.IsNullOrEmpty(description))
                {
                    if (!String.IsNullOrEmpty(productAndDescription))
                    {
                        productAndDescription += " ";
                    }
                    productAndDescription += description;
                }

                productAndDescription = PrinterUtils.CutString(productAndDescription, 85).ToUpper();

                // Numbers take two decimals, and a culture's decimal comma is turned into a dot. A
                // quantity of 2.5 is sent as "2.50" and a price of 12.3 as "12.30".
                String quantity = String.Format("{0:0.00}", line.quantity).Replace(",", ".");
                // The tax rate loses its separator and is left-padded to four digits: 16 gives
                // "16.00" and then "1600", 8 gives "800" and then "0800", and 0 gives "0000".
                String iva_rate = PrinterUtils.LeftPadding(String.Format("{0:0.00}", line.tax_rate).Replace(".", "").Replace(",", ""), 4, '0');
                String price = String.Format("{0:0.00}", line.product_price).Replace(",", ".");

                LoggerManager.GetInstance().Information("SendFiscalDocumentLine([ " + productAndDescription + " | " + quantity + " | " + price + " | " + iva_rate + " ])");
                PnPUtils.ValidateError(PnPDriverLoader.GetInstance().SendFiscalDocumentLine(productAndDescription, quantity, price, iva_rate), "SendFiscalDocumentLine(" + productAndDescription + ", " + quantity + ", " + iva_rate + ", " + price + ")");
            }
        }

        /// <summary>
        /// Collects footer lines in a fixed order: address, order reference, warehouse, item count,
        /// seller, terminal, then the note. It then finishes the document in one of two ways,
        /// chosen by the FBTT flag and the total paid in another currency.
        /// </summary>
        private void sendFooter(DocumentReceiver document)
        {
            List<String> footers = new List<String>();
            String documentNote = document.invoice.document_note;
            double totalItems = document.invoice.products_quantities;
            String salesRegionName = document.invoice.sales_region_name;
            String terminalName = document.invoice.pos_name;
            String invoiceRefNo = document.invoice.so_reference_no;

            // The address line needs both region and city, and it is left out if either is empty.
            if (!String.IsNullOrEmpty(document.invoice.region_name) && !String.IsNullOrEmpty(document.invoice.city_name))
            {
                footers.Add("DIRECCION: " + PrinterUtils.GetOnlyValueAndName(document.invoice.region_name + " - " + document.invoice.city_name));
            }

            if (!String.IsNullOrEmpty(document.invoice.address_1))
            {
                footers.Add(PrinterUtils.GetOnlyValueAndName("- " + document.invoice.address_1));
            }

            if (!String.IsNullOrEmpty(document.invoice.address_2))
            {
                footers.Add(PrinterUtils.GetOnlyValueAndName("- " + document.invoice.address_2));
            }

            if (!String.IsNullOrEmpty(document.invoice.address_3))
            {
                footers.Add(PrinterUtils.GetOnlyValueAndName("- " + document.invoice.address_3));
            }
            if (!String.IsNullOrEmpty(document.invoice.address_4))
            {
                footers.Add(PrinterUtils.GetOnlyValueAndName("- " + document.invoice.address_4));
            }

            if (!String.IsNullOrEmpty(invoiceRefNo))
            {
                footers.Add("REF. ORDEN: " + PrinterUtils.GetOnlyValueAndName(invoiceRefNo));
            }


            if (!String.IsNullOrEmpty(document.invoice.warehouse_name))
            {
                footers.Add("ALMACEN: " + PrinterUtils.GetOnlyValueAndName(document.invoice.warehouse_name));
            }

            if (totalItems > 0)
            {
                // The count uses default double formatting, so 3 prints as "3" and 2.5 as "2.5" in
                // a culture that uses a dot separator.
                footers.Add("CANT. ARTICULOS: " + totalItems);
            }

            if (!String.IsNullOrEmpty(salesRegionName))
            {
                footers.Add("VENDEDOR: " + PrinterUtils.GetOnlyValueAndName(salesRegionName));
            }

            if (!String.IsNullOrEmpty(terminalName))
            {
              footers.Add("TERMINAL: " + PrinterUtils.GetOnlyValueAndName(terminalName));
            }

            // The first chunk, of 40 characters, is added as it is. Each later chunk, of 38, gets a
            // "- " prefix and so still fits in 40.
            if (!String.IsNullOrEmpty(documentNote))
            {
                String noteText = PrinterUtils.GetOnlyValueAndName(documentNote);
                // A 100-character note gives its first 40 characters as one line. The remaining 60
                // are split into chunks of 38 and 22, each printed after "- ". For a note shorter
                // than 40, null is passed to SplitText as the remainder.
                IEnumerable<String> texts = GeneralUtils.SplitText(noteText, 40).Take(1).Concat(GeneralUtils.SplitText(noteText.Length >= 40 ? noteText.Substring(40) : null, 38));
                Boolean start = false;
                foreach (String text in texts)
                {
                    if (start)
                    {
                        footers.Add(PrinterUtils.CutString("- " + text, 40));
                    }
                    else
                    {
                        footers.Add(text);
                        start = true;
                    }
                }
            }

            LoggerManager.GetInstance().Information("Enabled fbtt: " + isFBTTEnabled);

            // With FBTT on and a nonzero total paid in another currency, the document is finished
            // by raw commands: "E|B|" plus the amount, then the footer text, then "E|U". The
            // amount has two decimals and no separator, so 25.5 becomes "25.50" and then "2550".
            if (isFBTTEnabled)
            {
                double totalOtherCurrency = GeneralUtils.GetTotalPaymentOtherCurrency(document);
                if (totalOtherCurrency != 0)
                {
                    String totalOtherCurencyFormatted = String.Format("{0:0.00}", totalOtherCurrency).Replace(".", "").Replace(",", "");

                    LoggerManager.GetInstance().Information("E|B|" + totalOtherCurencyFormatted);
                    // SendCommand checks each result with ValidateError, so a refused command stops
                    // the document.
                    SendCommand("E|B|" + totalOtherCurencyFormatted);

                    SendFooterText(footers);

                    LoggerManager.GetInstance().Information("E|B|" + totalOtherCurencyFormatted);
                    LoggerManager.GetInstance().Information("E|U");
                    SendCommand("E|U");
                }
                else
                {
                    // With FBTT on but nothing paid in another currency, the document falls back
                    // to the same partial close, footer text and total print as the non-FBTT path.
                    LoggerManager.GetInstance().Information("Partial Closing");
                    String partialClosingResult = PnPDriverLoader.GetInstance().CloseParcialFiscalDocument();
                    LoggerManager.GetInstance().Information("Partial Closing " + PnPUtils.ConvertErrorCode(partialClosingResult));
                    PnPUtils.ValidateError(partialClosingResult, "Partial Closing");

                    SendFooterText(footers);

                    LoggerManager.GetInstance().Information("Close");
                    String resultClosing = PnPDriverLoader.GetInstance().PrintInvoiceTotal();
                    LoggerManager.GetInstance().Information("Close " + PnPUtils.ConvertErrorCode(resultClosing));
                    PnPUtils.ValidateError(resultClosing, "Partial Closing");
                }
            }
            else
            {
                // The footer text goes between the partial close and PrintInvoiceTotal. Both of
                // those driver results go through ValidateError, while the footer lines themselves
                // are only logged.
                LoggerManager.GetInstance().Information("Partial Closing");
                String partialClosingResult = PnPDriverLoader.GetInstance().CloseParcialFiscalDocument();
                LoggerManager.GetInstance().Information("Partial Closing " + PnPUtils.ConvertErrorCode(partialClosingResult));
                PnPUtils.ValidateError(partialClosingResult, "Partial Closing");

                SendFooterText(footers);

                LoggerManager.GetInstance().Information("Close");
                String resultClosing = PnPDriverLoader.GetInstance().PrintInvoiceTotal();
                LoggerManager.GetInstance().Information("Close " + PnPUtils.ConvertErrorCode(resultClosing));
                PnPUtils.ValidateError(resultClosing, "Partial Closing");
            }

        }

        /// <summary>
        /// Sends at most 20 lines. index is raised before the check, so the method returns after
        /// the 20th send and drops any later lines. Each line is cut to 40 characters and
        /// uppercased, and a refused line is only logged, so the remaining lines are still sent.
        /// </summary>
        private void SendFooterText(List<String> footers)
        {
            if (footers.Count > 0)
            {
                int limit = 20;
                int index = 0;

                foreach (String footer in footers)
                {
                    index++;
                    String footerProcessed = PrinterUtils.CutString(footer, 40).ToUpper();

                    LoggerManager.GetInstance().Information("SendFiscalText(" + footerProcessed + ")");
                    String sendTextResult = PnPDriverLoader.GetInstance().SendFiscalText(footerProcessed);
                    LoggerManager.GetInstance().Information(PnPUtils.ConvertErrorCode(sendTextResult) + " - SendFiscalText(" + footerProcessed + ")");

                    if (index >= limit)
                    {
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Only x_report and z_report reach the driver, and the range report types and unknown
        /// types do nothing. The driver result is only logged, and the returned ReportSender is
        /// always new and empty.
        /// </summary>
        public ReportSender PrintReport(ReportReceiver report)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(report.GetPrinterName());

            String result = "";

            switch (report.document_type)
            {
                case "x_report":
                    result = "Report: " + report.document_type + " " + PnPUtils.ConvertErrorCode(PnPDriverLoader.GetInstance().PrintXReport());
                    break;
                case "z_report":
                    result = "Report: " + report.document_type + " " + PnPUtils.ConvertErrorCode(PnPDriverLoader.GetInstance().PrintZReport());
                    break;
                case "z_report_date_range":
                    break;
                case "z_report_number_range":
                    break;
            }
            LoggerManager.GetInstance().Information("Report Result: " + result);


            return new ReportSender();
        }

        /// <summary>
        /// Sends a raw command string through the driver, logs the code with its message, and
        /// passes it to ValidateError with the command in the context text. sendFooter uses this
        /// for the FBTT commands.
        /// </summary>
        public void SendCommand(String command)
        {
            String resultCode = PnPDriverLoader.GetInstance().SendCommand(command);
            String resultMessage = PnPUtils.ConvertErrorCode(resultCode);
            LoggerManager.GetInstance().Information("Running Command [" + command + "]: " + resultCode + " " + resultMessage);
            PnPUtils.ValidateError(resultCode, "Running Command [" + command + "]: " + resultCode + " " + resultMessage);
        }

        /// <summary>
        /// Dispatches on setup.type. Only get_status fills the returned StatusSender; every other
        /// action logs its driver result and returns an empty sender. cut_paper and unknown types
        /// do nothing.
        /// </summary>
        public StatusSender Setup(SetupReceiver setup)
        {
            isFBTTEnabled = GeneralUtils.IsFBTTEnabled(setup.GetPrinterName());

            StatusSender sender = new StatusSender();

            String resultCode;
            String resultMessage = "";
            String resultCommand = "";

            switch (setup.type)
            {
                case "get_status":
                    
                    resultCommand = PnPDriverLoader.GetInstance().LoadStatus(PnPUtils.STATUS_REQUEST_N);
                    resultCode = PnPDriverLoader.GetInstance().GetLastResult();
                    LoggerManager.GetInstance().Information("Printer PNP status: [" + PnPUtils.ConvertErrorCode(resultCommand) + "] Setup: " + setup.type + " (" + PnPUtils.ConvertErrorCode(resultCode) + ")");

                    // Uses the same comma-separated layout as GetInvoiceStatus, with field 10 also
                    // read as the last credit memo number. Fewer than 12 fields throws
                    // IndexOutOfRangeException, and a non-integer field 3 throws FormatException.
                    String[] lastStatus = resultCode.Split(',');

                    LoggerManager.GetInstance().Information(lastStatus + "");

                    sender.SetLastInvoiceNo(lastStatus[9]);
                    sender.SetLastCreditMemoNo(lastStatus[10]);
                    sender.SetLastClosingNo(lastStatus[11]);

                    sender.AddValue("printer_status", lastStatus[3]);
                    sender.AddValue("printer_status_complete", lastStatus);
                    sender.AddValue("printer_status_message", PnPUtils.GetPrinterMessage(Convert.ToInt32(lastStatus[3])));

                    LoggerManager.GetInstance().Information(sender.GetLastInvoiceNo());
                    LoggerManager.GetInstance().Information(sender.GetLastCreditMemoNo());
                    LoggerManager.GetInstance().Information(sender.GetLastClosingNo());

                    LoggerManager.GetInstance().Information(sender.GetValue("printer_status") + "");
                    LoggerManager.GetInstance().Information(sender.GetValue("printer_status_complete") + "");
                    LoggerManager.GetInstance().Information(sender.GetValue("printer_status_message") + "");
                    break;
                case "reset_printer":
                    resultCommand = PnPDriverLoader.GetInstance().ResetPrinter();
                    LoggerManager.GetInstance().Information("Printer PNP Reset Printer: [" + PnPUtils.ConvertErrorCode(resultCommand) + "]");
                    break;
                // All three reverse types make the same CancelDocument("C", "0") call. The result
                // is logged but not passed to ValidateError, so a refused cancel returns normally.
                case "reverse_credit_memo":
                    resultCommand = PnPDriverLoader.GetInstance().CancelDocument("C", "0");
                    resultMessage = PnPUtils.ConvertErrorCode(resultCommand);
                    LoggerManager.GetInstance().Information("Cancelando documento [reverse_credit_memo]: " + resultCommand + " " + resultMessage);
                    break;
                case "reverse_invoice":
                    resultCommand = PnPDriverLoader.GetInstance().CancelDocument("C", "0");
                    resultMessage = PnPUtils.ConvertErrorCode(resultCommand);
                    LoggerManager.GetInstance().Information("Cancelando documento [reverse_invoice]: " + resultCommand + " " + resultMessage);
                    break;
                case "reverse_debit_memo":
                    resultCommand = PnPDriverLoader.GetInstance().CancelDocument("C", "0");
                    resultMessage = PnPUtils.ConvertErrorCode(resultCommand);
                    LoggerManager.GetInstance().Information("Cancelando documento [reverse_debit_memo]: " + resultCommand + " " + resultMessage);
                    break;
                case "firmware_information":
                    // The V status is requested twice, and the first last-result is read and
                    // discarded, so the logged version comes from the second request. The serial
                    // number comes from GetPrinterSerial followed by its own last result.
                    resultCommand = PnPDriverLoader.GetInstance().LoadStatus(PnPUtils.STATUS_REQUEST_V);
                    PnPDriverLoader.GetInstance().GetLastResult();
                    resultCommand = PnPDriverLoader.GetInstance().LoadStatus(PnPUtils.STATUS_REQUEST_V);
                    resultCode = PnPDriverLoader.GetInstance().GetLastResult();
                    LoggerManager.GetInstance().Information("Printer PNP Firmware Version:[ " + PnPUtils.ConvertErrorCode(resultCommand) + "] (" + resultCode + ")");
                    String serialResult = PnPDriverLoader.GetInstance().GetPrinterSerial();
                    String serialNo = PnPDriverLoader.GetInstance().GetLastResult();
                    LoggerManager.GetInstance().Information("Printer PNP Firmware Serial Impresora:[ " + PnPUtils.ConvertErrorCode(serialResult) + "] (" + serialNo + ")");
                    break;
                case "cut_paper":
                    break;
            }

            return sender;
        }

    }
}
