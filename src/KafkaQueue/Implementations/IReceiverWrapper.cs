namespace KafkaQueue.Implementations
{
    /// <summary>
    /// A job as it was received: its key and where it must be printed.
    /// </summary>
    public interface IReceiverWrapper
    {
        string GetDocumentKey();
        void SetDocumentKey(string key);
        string GetPortName();
        string GetPrinterName();
        string GetPrinterModel();
        string GetDocumentType();
        string GetTopicName();
        string GetDocumentName();
        string GetDocumentUuid();
    }
}
