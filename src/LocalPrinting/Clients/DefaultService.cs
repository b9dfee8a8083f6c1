/*
 * Entry point that loads the config file named by the first argument and starts one of two front
 * ends for the printing code: a Kafka consumer wired to KafkaListener, or a blocking HTTP loop
 * that hands each request to ApiListener. Logging and the database are initialized before the
 * config is read. In HTTP mode each request path becomes the message key and its body the payload.
 * The JSON response is written back synchronously, one request at a time.
 */
using FiscalPrint.Config;
using FiscalPrint.DataBases;
using FiscalPrint.Logger;
using KafkaQueue.Config;
using KafkaQueue.Implementations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace LocalPrinting.Clients
{
    public class DefaultService
    {
        public static void Main(String[] args)
        {
            if (args == null) throw new Exception("Arguments Not Found");
            // An empty argument array fails with the expected usage. args[0] is the config file
            // path.
            if (args == null || args.Length == 0) throw new Exception("Arguments Must Be: [property file name]");

            LoggerManager.GetInstance().InitializeLog();
            DatabaseManager.GetInstance().InitializeDatabase();

            ConfigLoader<LocalPrintingConfigValues> configLoader = new ConfigLoader<LocalPrintingConfigValues>(args[0]);

            string start_mode = configLoader.GetConfigValues().start_mode;
            // A missing or blank start_mode falls back to kafka. The comparisons below are exact
            // and case-sensitive, so "HTTP" is rejected.
            if(start_mode == null || start_mode.Trim().Length == 0) start_mode = "kafka";

            if(start_mode.Equals("kafka"))
            {
                LoggerManager.GetInstance().Information("Starting Kafka Client");
                StartWithKafka(configLoader);
            }
            else if(start_mode.Equals("http"))
            {
                LoggerManager.GetInstance().Information("Starting Http Server");
                StartWithAPI(configLoader);
            }
            else
            {
                LoggerManager.GetInstance().Error("Unsupported start mode \"" + start_mode + "\"");
                throw new Exception("Unsupported start mode \"" + start_mode + "\"");
            }
        }

        private static void StartWithKafka(ConfigLoader<LocalPrintingConfigValues> configLoader)
        {
            KafkaListener kafkaServerListener = new KafkaListener();

            KafkaQueue.Clients.KafkaConsumerService kafkaService = new KafkaQueue.Clients.KafkaConsumerService(configLoader.GetConfigValues(), kafkaServerListener);

            // The listener gets its config before Start, since its ProcessDocument uses the
            // printer manager and Kafka sender created there.
            kafkaServerListener.SetPrinterConfigValues(configLoader.GetConfigValues());

            kafkaService.Start();
        }

        private static void StartWithAPI(ConfigLoader<LocalPrintingConfigValues> configLoader)
        {
            string serverHost = configLoader.GetConfigValues().server_host;
            if (serverHost == null || serverHost.Length == 0)
                throw new Exception("Server Host (server_host) is mandatory");

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(serverHost);
            listener.Start();
            LoggerManager.GetInstance().Information("Listening on " + serverHost);

            ApiListener apiListener = new ApiListener();
            apiListener.SetPrinterConfigValues(configLoader.GetConfigValues());

            // Requests are handled one at a time on this thread. GetContext blocks until the next
            // one arrives, so a slow print delays every later caller.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;

                HttpListenerResponse response = context.Response;
                response.Headers.Set("Content-Type", "application/json");
                Stream output = response.OutputStream;

                LoggerManager.GetInstance().Information("RemoteEndPoint " + request.RemoteEndPoint);
                LoggerManager.GetInstance().Information("LocalEndPoint " + request.LocalEndPoint);
                LoggerManager.GetInstance().Information("Url " + request.Url);

                LoggerManager.GetInstance().Information("URL: " + request.Url.OriginalString);
                LoggerManager.GetInstance().Information("HTTP Method: " + request.HttpMethod);
                LoggerManager.GetInstance().Information("Host name: " + request.UserHostName);
                LoggerManager.GetInstance().Information("Host address: " + request.UserHostAddress);
                LoggerManager.GetInstance().Information("User agent: " + request.UserAgent);

                MemoryStream ms = new MemoryStream();

                Byte[] buffer = null;

                try
                {
                    request.InputStream.CopyTo(ms);
                    // The key is the raw URL with every slash removed, so /fiscal_printer_report
                    // maps to fiscal_printer_report. A query string stays in the key, and the key
                    // then no longer matches.
                    IReceiverWrapper input = apiListener.GetWrapper(request.RawUrl.Replace("/", ""), ms.ToArray());

                    String responseString = JsonConvert.SerializeObject(apiListener.ProcessDocument(input).GetValues());
         
                    buffer = Encoding.UTF8.GetBytes(responseString);
                }
                catch(Exception e)
                {
                    FiscalPrint.Wrappers.ErrorSender errorSender = new FiscalPrint.Wrappers.ErrorSender();
                    // On failure the body is an ErrorSender JSON holding the stack trace, still
                    // sent with the response's default status 200.
                    errorSender.SetError(e.StackTrace);
                    buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(errorSender.GetValues()));
                }

                try
                {
                    response.ContentLength64 = buffer.Length;
                    output.Write(buffer, 0, buffer.Length);
                    // Closing the output stream completes the response. A failed write is only
                    // logged, and the loop goes on.
                    output.Close();
                }
                catch (Exception e)
                {
                    LoggerManager.GetInstance().Error(e.Message);
                }
            }
        }
    }
}
