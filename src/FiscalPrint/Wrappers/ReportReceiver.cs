/*
 * Carries a report or reprint request. It holds routing fields for the printer and topic and a
 * document type. It also holds from/to date and number ranges for Z and X reports and for invoice,
 * credit memo and debit memo reprints, plus a tax id and a historic document type. Only the
 * routing fields, document type, uuid and key are read through the receiver wrapper getters; the
 * range fields are exposed only as public properties.
 */
using KafkaQueue.Implementations;

namespace FiscalPrint.Wrappers
{
    public class ReportReceiver : IReceiverWrapper
    {
        public string document_uuid { get; set; }
        public string port_name { get; set; }
        public string topic_name { get; set; }
        public string printer_name { get; set; }
        public string printer_model { get; set; }
        public string document_type { get; set; }
        public string z_report_date_from { get; set; }
        public string z_report_date_to { get; set; }
        /// <summary>
        /// Number bounds are ints and so are 0 when never set, while the date bounds stay null.
        /// </summary>
        public int z_report_number_from { get; set; }
        public int z_report_number_to { get; set; }
        public string x_report_date_from { get; set; }
        public string x_report_date_to { get; set; }
        public int x_report_number_from { get; set; }
        public int x_report_number_to { get; set; }
        public string reprint_invoice_report_date_from { get; set; }
        public string reprint_invoice_report_date_to { get; set; }
        public int reprint_invoice_report_number_from { get; set; }
        public int reprint_invoice_report_number_to { get; set; }
        public string reprint_credit_memo_report_date_from { get; set; }
        public string reprint_credit_memo_report_date_to { get; set; }
        public int reprint_credit_memo_report_number_from { get; set; }
        public int reprint_credit_memo_report_number_to { get; set; }
        public string reprint_debit_memo_report_date_from { get; set; }
        public string reprint_debit_memo_report_date_to { get; set; }
        public int reprint_debit_memo_report_number_from { get; set; }
        public int reprint_debit_memo_report_number_to { get; set; }
        public string report_reprint_document_taxid { get; set; }
        public string historic_document_type { get; set; }

        /// <summary>
        /// Set only through SetDocumentKey, not among the public properties.
        /// </summary>
        private string key;

        public string GetDocumentKey()
        {
            return this.key;
        }

        public void SetDocumentKey(string key)
        {
            this.key = key;
        }

        public string GetPortName()
        {
            return port_name;
        }

        public string GetPrinterName()
        {
            return printer_name;
        }

        public string GetPrinterModel()
        {
            return printer_model;
        }

        public string GetDocumentType()
        {
            return document_type;
        }

        public string GetTopicName()
        {
            return topic_name;
        }

        /// <summary>
        /// Returns printer_name as the document name, the same value as GetPrinterName.
        /// </summary>
        public string GetDocumentName()
        {
            return printer_name;
        }

        public string GetDocumentUuid()
        {
            return document_uuid;
        }
    }
}
