/*
 * Carries a setup request for a printer: routing fields, a type, a document type, a firmware
 * version and a uuid, with the document key kept apart and set through SetDocumentKey.
 */
using KafkaQueue.Implementations;

namespace FiscalPrint.Wrappers
{
    public class SetupReceiver : IReceiverWrapper
    {
        public string document_uuid { get; set; }
        public string port_name { get; set; }
        public string topic_name { get; set; }
        public string printer_name { get; set; }
        public string printer_model { get; set; }
        /// <summary>
        /// The type and firmware_version properties have no wrapper getter and are exposed only as
        /// public properties.
        /// </summary>
        public string type { get; set; }
        public string document_type { get; set; }
        public string firmware_version { get; set; }

        private string key;

        public string GetDocumentKey()
        {
            return key;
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
        /// Returns printer_name as the document name, so it always equals GetPrinterName.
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
