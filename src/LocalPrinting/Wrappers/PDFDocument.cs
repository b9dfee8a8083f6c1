/*
 * A request wrapper for a PDF print job. Public properties carry the port, topic, printer,
 * document name and document content, and the IReceiverWrapper getters read them back. It has no
 * document type or UUID, so both of those getters return null.
 */
using KafkaQueue.Implementations;

namespace LocalPrinting.Wrappers
{
    public class PDFDocument : IReceiverWrapper
    {
        public string port_name { get; set; }
        public string topic_name { get; set; }
        public string printer_name { get; set; }
        public string printer_model { get; set; }
        public string name { get; set; }
        public string document { get; set; }

        /// <summary>
        /// The key has no public property, so only SetDocumentKey fills it, and GetDocumentKey
        /// returns null until then.
        /// </summary>
        string key;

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
            return null;
        }

        public string GetTopicName()
        {
            return topic_name;
        }

        public string GetDocumentName()
        {
            return name;
        }

        public string GetDocumentUuid()
        {
            return null;
        }

        public string GetDocument()
        {
            return document;
        }
    }
}
