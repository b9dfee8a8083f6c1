using System.Collections.Generic;

namespace KafkaQueue.Implementations
{
    /// <summary>
    /// A reply: its values are sent as JSON to its topic, keyed by its document key.
    /// </summary>
    public interface ISenderWrapper
    {
        string GetTopicName();
        string GetDocumentKey();
        Dictionary<string, object> GetValues();
    }
}
