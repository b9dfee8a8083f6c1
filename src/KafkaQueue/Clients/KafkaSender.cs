using Confluent.Kafka;
using KafkaQueue.Config;
using KafkaQueue.Implementations;
using Newtonsoft.Json;

namespace KafkaQueue.Clients
{
    /// <summary>
    /// Produces replies: the sender's values as JSON, on the sender's topic, keyed by its document key.
    /// </summary>
    public class KafkaSender
    {
        private IProducer<string, string> _producer;

        public KafkaSender(BaseConfigValues configValues)
        {
            ProducerConfig config = new ProducerConfig { BootstrapServers = configValues.GetServer().bootstrap_servers };
            _producer = new ProducerBuilder<string, string>(config).Build();
        }

        /// <summary>
        /// Waits for the delivery, so a failed send throws to the caller.
        /// </summary>
        public void Send(ISenderWrapper sender)
        {
            Message<string, string> message = new Message<string, string>
            {
                Key = sender.GetDocumentKey(),
                Value = JsonConvert.SerializeObject(sender.GetValues())
            };
            _producer.ProduceAsync(sender.GetTopicName(), message).GetAwaiter().GetResult();
        }
    }
}
