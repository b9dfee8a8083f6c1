/*
 * Collects outgoing attribute values in a string-keyed dictionary. Its typed setters and getters
 * each map to one fixed snake_case key, such as port_name or document_uuid. Setters go through
 * AddValue and getters through GetValue, and GetValues hands out the whole dictionary. Subclasses
 * add their own keys the same way, so all of a sender's values end up in this one map.
 */
using KafkaQueue.Implementations;
using System.Collections.Generic;

namespace FiscalPrint.Wrappers
{
    public class BaseSender : ISenderWrapper
    {
        /// <summary>
        /// Filled only through AddValue. GetValues returns this same dictionary, so changes made
        /// through the returned reference show up here.
        /// </summary>
        Dictionary<string, object> attributes;

        public BaseSender()
        {
            this.attributes = new Dictionary<string, object>();
        }

        public void SetPortName(string portName)
        {
            AddValue("port_name", portName);
        }

        /// <summary>
        /// Returns null if the port name was never set. The cast to string would throw if some
        /// other type had been stored under the key through AddValue.
        /// </summary>
        public string GetPortName()
        {
            return (string)GetValue("port_name");
        }

        public void SetPrinterName(string printerName)
        {
            AddValue("printer_name", printerName);
        }

        public string GetPrinterName()
        {
            return (string)GetValue("printer_name");
        }

        public void SetPrinterModel(string printerModel)
        {
            AddValue("printer_model", printerModel);
        }

        public string GetPrinterModel()
        {
            return (string)GetValue("printer_model");
        }

        public void SetTopicName(string topicName)
        {
            AddValue("topic_name", topicName);
        }

        public string GetTopicName()
        {
            return (string)GetValue("topic_name");
        }

        public void SetPrinterNo(string printerNo)
        {
            AddValue("printer_no", printerNo);
        }

        public string GetPrinterNo()
        {
            return (string)GetValue("printer_no");
        }

        public void SetDocumentType(string documentType)
        {
            AddValue("document_type", documentType);
        }

        public string GetDocumentType()
        {
            return (string)GetValue("document_type");
        }

        public void SetDocumentKey(string documentKey)
        {
            AddValue("document_key", documentKey);
        }

        public string GetDocumentKey()
        {
            return (string)GetValue("document_key");
        }

        public void SetDocumentName(string documentName)
        {
            AddValue("document_name", documentName);
        }

        public string GetDocumentName()
        {
            return (string)GetValue("document_name");
        }

        public void SetDocumentUuid(string documentUuid)
        {
            AddValue("document_uuid", documentUuid);
        }

        public string GetDocumentUuid()
        {
            return (string)GetValue("document_uuid");
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already present, so each setter
        /// can be called only once per sender; calling SetPortName twice fails on the second call.
        /// </summary>
        public void AddValue(string key, object value)
        {
            this.attributes.Add(key, value);
        }

        /// <summary>
        /// A missing key gives null instead of KeyNotFoundException, so getters for unset values
        /// return null.
        /// </summary>
        public object GetValue(string key)
        {
            if (!this.attributes.ContainsKey(key))
            {
                return null;
            }
            return this.attributes[key];
        }

        public Dictionary<string, object> GetValues()
        {
            return this.attributes;
        }
    }
}
