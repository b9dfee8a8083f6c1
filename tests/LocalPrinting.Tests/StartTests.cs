/*
 * These tests check how DefaultService.Main starts and how HTTP mode handles an unknown job key
 * and a client that drops a request it has half sent.
 */
using LocalPrinting.Clients;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace LocalPrinting.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutArgumentTheStartAsksForTheSettingsFile()
        {
            // With no settings file named, Main throws a plain Exception and does not start.
            Exception error = Assert.Throws<Exception>(() => DefaultService.Main(new string[0]));
            Assert.Equal("Arguments Must Be: [property file name]", error.Message);
        }

        [Fact]
        public void InHttpModeAJobOfNoKnownKeyAnswersUnsupportedType()
        {
            Assert.Equal("Unsupported type", (string)Service.Post("no_such_job", "{}")["error"]);
        }

        [Fact]
        public void InHttpModeAClientThatDropsItsRequestLeavesTheServiceRunning()
        {
            // A second instance on its own free port keeps the shared service undisturbed.
            int port = Service.FreePort();
            string url = "http://127.0.0.1:" + port + "/";
            Service.Start(new JObject { ["start_mode"] = "http", ["server_host"] = url });
            for (int i = 0; i < 100 && !Service.Answers(url); i++) Thread.Sleep(100);

            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                // The headers promise 100 body bytes but only "{" is sent, so the service is left
                // waiting for the rest.
                byte[] head = Encoding.ASCII.GetBytes("POST /no_such_job HTTP/1.1\r\nHost: 127.0.0.1:" + port + "\r\nContent-Length: 100\r\n\r\n{");
                client.GetStream().Write(head, 0, head.Length);
                Thread.Sleep(500);
                // Lingering with a zero timeout makes the close at the end of using reset the
                // connection instead of ending it normally.
                client.LingerState = new LingerOption(true, 0);
            }
            // The same instance must still answer a normal request after the reset.
            Thread.Sleep(500);
            using (WebClient web = new WebClient())
            {
                Assert.Contains("Unsupported type", web.UploadString(url + "no_such_job", "{}"));
            }
        }
    }
}
