/*
 * Carries an incoming print document: printer routing fields, the invoice header with its lines,
 * taxes and payments, all as public properties, plus a document key held apart from them. The
 * getters expose these through the receiver wrapper interface, reading the document type, name and
 * uuid from the invoice.
 */
using System.Collections.Generic;
using KafkaQueue.Implementations;

namespace FiscalPrint.Wrappers
{
    public class DocumentReceiver : IReceiverWrapper
    {

        public string port_name { get; set; }
        public string topic_name { get; set; }
        public string printer_name { get; set; }
        public string printer_model { get; set; }
        public Invoice invoice { get; set; }
        public List<InvoiceLine> lines { get; set; }
        public List<Tax> taxes { get; set; }
        public List<Payment> payments { get; set; }

        /// <summary>
        /// Not one of the public properties; it is set only through SetDocumentKey.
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

        /// <summary>
        /// Returns null when there is no invoice rather than throwing; the same null check guards
        /// GetDocumentName and GetDocumentUuid.
        /// </summary>
        public string GetDocumentType()
        {
            if(null != invoice) {
                return invoice.document_type;
            }
            return null;
        }

        public string GetTopicName()
        {
            return topic_name;
        }

        public string GetDocumentName()
        {
            if(null != invoice) {
            return invoice.document_no;
            }
            return null;
        }

        public string GetDocumentUuid()
        {
            if (null != invoice) {
            return invoice.document_uuid;
            }
            return null;
        }
    }
}
