/*
 * Defines the string values that name printer reports, setup commands, document types and firmware
 * versions. For Z and X reports and for each reprinted document type there is a date trio and a
 * number trio, each a _range, _from and _to value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FiscalPrint.Wrappers;

namespace FiscalPrint.Printers
{
    /// <summary>
    /// Being const, each value is copied into the code that uses it at compile time, so changing a
    /// value here takes effect in another assembly only after that assembly is rebuilt.
    /// </summary>
    public class PrinterConstants
    {
        // Report types
        public const string REPORT_X = "x_report";
        public const string REPORT_Z = "z_report";
        /// <summary>
        /// Each Z trio differs only in its suffix: z_report_date plus _range, _from or _to; the
        /// number trio swaps date for number.
        /// </summary>
        public const string REPORT_Z_DATE_RANGE = "z_report_date_range";
        public const string REPORT_Z_DATE_FROM = "z_report_date_from";
        public const string REPORT_Z_DATE_TO = "z_report_date_to";
        public const string REPORT_Z_NUMBER_RANGE = "z_report_number_range";
        public const string REPORT_Z_NUMBER_FROM = "z_report_number_from";
        public const string REPORT_Z_NUMBER_TO = "z_report_number_to";
        /// <summary>
        /// The X trios repeat the Z ones with the x_report stem, so REPORT_X_DATE_TO is
        /// z_report_date_to with its first letter changed to x.
        /// </summary>
        public const string REPORT_X_DATE_RANGE = "x_report_date_range";
        public const string REPORT_X_DATE_FROM = "x_report_date_from";
        public const string REPORT_X_DATE_TO = "x_report_date_to";
        public const string REPORT_X_NUMBER_RANGE = "x_report_number_range";
        public const string REPORT_X_NUMBER_FROM = "x_report_number_from";
        public const string REPORT_X_NUMBER_TO = "x_report_number_to";

        /// <summary>
        /// Reprint values are built as reprint_ + a document type value + _report_ + a suffix; with
        /// DOCUMENT_INVOICE this gives reprint_invoice_report_date_from.
        /// </summary>
        public const string REPORT_REPRINT_INVOICE_DATE_RANGE = "reprint_invoice_report_date_range";
        public const string REPORT_REPRINT_INVOICE_DATE_FROM = "reprint_invoice_report_date_from";
        public const string REPORT_REPRINT_INVOICE_DATE_TO = "reprint_invoice_report_date_to";
        public const string REPORT_REPRINT_INVOICE_NUMBER_RANGE = "reprint_invoice_report_number_range";
        public const string REPORT_REPRINT_INVOICE_NUMBER_FROM = "reprint_invoice_report_number_from";
        public const string REPORT_REPRINT_INVOICE_NUMBER_TO = "reprint_invoice_report_number_to";

        /// <summary>
        /// Same pattern with credit_memo in the middle, so the stem holds an underscore of its own:
        /// reprint_credit_memo_report_number_to.
        /// </summary>
        public const string REPORT_REPRINT_CREDIT_MEMO_DATE_RANGE = "reprint_credit_memo_report_date_range";
        public const string REPORT_REPRINT_CREDIT_MEMO_DATE_FROM = "reprint_credit_memo_report_date_from";
        public const string REPORT_REPRINT_CREDIT_MEMO_DATE_TO = "reprint_credit_memo_report_date_to";
        public const string REPORT_REPRINT_CREDIT_MEMO_NUMBER_RANGE = "reprint_credit_memo_report_number_range";
        public const string REPORT_REPRINT_CREDIT_MEMO_NUMBER_FROM = "reprint_credit_memo_report_number_from";
        public const string REPORT_REPRINT_CREDIT_MEMO_NUMBER_TO = "reprint_credit_memo_report_number_to";

        public const string REPORT_REPRINT_DEBIT_MEMO_DATE_RANGE = "reprint_debit_memo_report_date_range";
        public const string REPORT_REPRINT_DEBIT_MEMO_DATE_FROM = "reprint_debit_memo_report_date_from";
        public const string REPORT_REPRINT_DEBIT_MEMO_DATE_TO = "reprint_debit_memo_report_date_to";
        public const string REPORT_REPRINT_DEBIT_MEMO_NUMBER_RANGE = "reprint_debit_memo_report_number_range";
        public const string REPORT_REPRINT_DEBIT_MEMO_NUMBER_FROM = "reprint_debit_memo_report_number_from";
        public const string REPORT_REPRINT_DEBIT_MEMO_NUMBER_TO = "reprint_debit_memo_report_number_to";
        /// <summary>
        /// Unlike the reprint families, this value starts with report_ and has no range trio, so a
        /// prefix test for reprint_ does not match it.
        /// </summary>
        public const string REPORT_REPRINT_DOCUMENT_BY_TAXID = "report_reprint_document_by_taxid";

        /// <summary>
        /// Each historic report type's value ends in the name of its type.
        /// </summary>
        public const string HISTORIC_TYPE_DETAILED = "historic_document_type_detailed";
        public const string HISTORIC_TYPE_SUMMARIZED = "historic_document_type_summarized";
        public const string HISTORIC_TYPE_MONTHLY = "historic_document_type_monthly";

        // Setup commands
        public const string SETUP_CUT_PAPER = "cut_paper";
        public const string SETUP_GET_STATUS = "get_status";
        public const string SETUP_OPEN_DRAWER = "open_drawer";
        public const string SETUP_RESET_PRINTER = "reset_printer";
        public const string SETUP_SET_TIME = "set_time";
        /// <summary>
        /// Each reverse value is reverse_ followed by a document type value, e.g. reverse_ +
        /// DOCUMENT_CREDIT_MEMO gives reverse_credit_memo.
        /// </summary>
        public const string SETUP_REVERSE_CREDIT_MEMO = "reverse_credit_memo";
        public const string SETUP_REVERSE_INVOICE = "reverse_invoice";
        public const string SETUP_REVERSE_DEBIT_MEMO = "reverse_debit_memo";
        public const string SETUP_FIRMWARE_INFORMATION = "firmware_information";
        /// <summary>
        /// Name and value differ in word order: SETUP_SET_FIRMWARE_VALUES holds
        /// firmware_set_values, so search for the value as written here.
        /// </summary>
        public const string SETUP_SET_FIRMWARE_VALUES = "firmware_set_values";
        public const string SETUP_MEMORY_STATUS = "memory_status";
      
        // Document types
        public const string DOCUMENT_INVOICE = "invoice";
        public const string DOCUMENT_CREDIT_MEMO = "credit_memo";
        public const string DOCUMENT_DEBIT_MEMO = "debit_memo";

        // Firmware Versions
        public const string Firmware_Version_V01 = "V01";
        /// <summary>
        /// Versions are V plus two digits with a leading zero, so ordinal string order matches
        /// number order: V02 sorts before V10.
        /// </summary>
        public const string Firmware_Version_V02 = "V02";
        public const string Firmware_Version_V03 = "V03";
        public const string Firmware_Version_V04 = "V04";
        public const string Firmware_Version_V05 = "V05";
        public const string Firmware_Version_V06 = "V06";
        public const string Firmware_Version_V07 = "V07";
        public const string Firmware_Version_V08 = "V08";
        public const string Firmware_Version_V09 = "V09";
        public const string Firmware_Version_V10 = "V10";
      
    }
}
