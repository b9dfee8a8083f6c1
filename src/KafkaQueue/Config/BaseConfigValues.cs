namespace KafkaQueue.Config
{
    /// <summary>
    /// The queue settings: the Kafka servers to connect to and the topic to read jobs from.
    /// </summary>
    public class BaseConfigValues
    {
        public Server server { get; set; }

        public Server GetServer()
        {
            return server;
        }

        public string GetServerQueueName()
        {
            return GetServer().queue_name;
        }
    }

    public class Server
    {
        public string bootstrap_servers { get; set; }
        public string queue_name { get; set; }
    }
}
