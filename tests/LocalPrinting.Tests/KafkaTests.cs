/*
 * These tests run the program in kafka mode against the kafka-mock program and check that a setup
 * message gets its reply on the response topic. xUnit builds a new instance for each test, so
 * every test starts its own broker in the constructor and kills it in Dispose.
 */
using Confluent.Kafka;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace LocalPrinting.Tests
{
    /// <summary>
    /// The program in kafka mode, against the broker stand-in (stubs/kafka-mock) started here.
    /// </summary>
    public class KafkaTests : IDisposable
    {
        private Process broker;
        private string servers;

        /// <summary>
        /// kafka-mock is given the file to write its address to and the request and response topic
        /// names; the loop waits up to 5 s (50 × 100 ms) for that file.
        /// </summary>
        public KafkaTests()
        {
            string address = Path.Combine(Service.Folder, "kafka.addr");
            broker = Process.Start(Path.Combine(Service.Root, "stubs/kafka-mock/kafka-mock"), address + " local_printing local_printing-response");
            for (int i = 0; i < 50 && !File.Exists(address); i++) Thread.Sleep(100);
            servers = File.ReadAllText(address).Trim();
        }

        public void Dispose()
        {
            broker.Kill();
        }

        [Fact]
        public async Task ASetupMessageIsAnsweredOnTheResponseTopic()
        {
            // Merged into the shipped settings: an empty start_mode and the broker address from
            // the constructor.
            Service.Start(new JObject { ["start_mode"] = "", ["server"] = new JObject { ["bootstrap_servers"] = servers } });

            using (IProducer<string, string> producer = new ProducerBuilder<string, string>(new ProducerConfig { BootstrapServers = servers }).Build())
            {
                // The unknown key goes first, so the reply read below shows it put nothing ahead
                // of the setup's answer.
                await producer.ProduceAsync("local_printing", new Message<string, string> { Key = "no_such_job", Value = "{}" });
                await producer.ProduceAsync("local_printing", new Message<string, string> { Key = "fiscal_printer_setup", Value = "{\"printer_name\":\"KAFKA-1\",\"printer_model\":\"hka_80\",\"type\":\"firmware_set_values\",\"firmware_version\":\"V01\"}" });
            }

            // A fresh group id with Earliest reads the response topic from its start, so replies
            // written before Subscribe are still seen.
            ConsumerConfig config = new ConsumerConfig { BootstrapServers = servers, GroupId = Guid.NewGuid().ToString(), AutoOffsetReset = AutoOffsetReset.Earliest };
            using (IConsumer<string, string> consumer = new ConsumerBuilder<string, string>(config).Build())
            {
                consumer.Subscribe("local_printing-response");
                // Consume returns null once the 60 s pass with no message, which NotNull then
                // reports.
                ConsumeResult<string, string> reply = consumer.Consume(TimeSpan.FromSeconds(60));
                Assert.NotNull(reply);
                Assert.Equal("{\"topic_name\":\"local_printing-response\"}", reply.Message.Value);
            }
        }
    }
}
