using Confluent.Kafka;
using KafkaQueue.Config;
using KafkaQueue.Implementations;
using Serilog;
using System;

namespace KafkaQueue.Clients
{
    /// <summary>
    /// Reads the queue topic and hands each message's key and value to the consumer.
    /// </summary>
    public class KafkaConsumerService
    {
        private BaseConfigValues _configValues;
        private IConsumer _consumer;

        public KafkaConsumerService(BaseConfigValues configValues, IConsumer consumer)
        {
            _configValues = configValues;
            _consumer = consumer;
        }

        /// <summary>
        /// Runs until the process ends. The queue name is also the consumer group, and a new group
        /// starts at the earliest message, so jobs sent before the first start are not lost.
        /// </summary>
        public void Start()
        {
            ConsumerConfig config = new ConsumerConfig
            {
                BootstrapServers = _configValues.GetServer().bootstrap_servers,
                GroupId = _configValues.GetServerQueueName(),
                AutoOffsetReset = AutoOffsetReset.Earliest
            };

            using (IConsumer<string, byte[]> consumer = new ConsumerBuilder<string, byte[]>(config).Build())
            {
                consumer.Subscribe(_configValues.GetServerQueueName());
                Log.Information("Subscribed to " + _configValues.GetServerQueueName());

                while (true)
                {
                    try
                    {
                        ConsumeResult<string, byte[]> result = consumer.Consume();
                        _consumer.ProcessDocument(_consumer.GetWrapper(result.Message.Key, result.Message.Value));
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.Message);
                    }
                }
            }
        }
    }
}
