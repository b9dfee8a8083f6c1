namespace KafkaQueue.Implementations
{
    /// <summary>
    /// Turns each message of the queue topic into a job and processes it.
    /// </summary>
    public interface IConsumer
    {
        IReceiverWrapper GetWrapper(string key, byte[] value);
        void ProcessDocument(IReceiverWrapper document);
    }
}
