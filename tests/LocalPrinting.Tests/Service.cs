using LocalPrinting.Clients;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LocalPrinting.Tests
{
    /// <summary>
    /// The program, started once in http mode by DefaultService.Main with the shipped settings on a
    /// free port. The stand-ins' journals are in a fresh temp folder.
    /// </summary>
    public static class Service
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lp-tests-" + Guid.NewGuid())).FullName;
        private static readonly string Url;

        static Service()
        {
            Environment.SetEnvironmentVariable("TFHKA_JOURNAL", Path.Combine(Folder, "tfhka.txt"));
            Environment.SetEnvironmentVariable("PNP_JOURNAL", Path.Combine(Folder, "pnp.txt"));
            Url = "http://127.0.0.1:" + FreePort() + "/";
            Start(new JObject { ["start_mode"] = "http", ["server_host"] = Url });
            for (int i = 0; i < 100 && !Answers(Url); i++) Thread.Sleep(100);
        }

        /// <summary>
        /// Starts DefaultService.Main on a background thread with the shipped settings, changed by the given values.
        /// A start that ends in an error only ends its thread.
        /// </summary>
        public static void Start(JObject changes)
        {
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(Root, "LocalPrinting.json")));
            settings.Merge(changes);
            string file = Path.Combine(Folder, Guid.NewGuid() + ".json");
            File.WriteAllText(file, settings.ToString());
            new Thread(() => { try { DefaultService.Main(new[] { file }); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        public static JObject Post(string key, object body)
        {
            using (WebClient client = new WebClient())
            {
                return JObject.Parse(client.UploadString(Url + key, body as string ?? JsonConvert.SerializeObject(body)));
            }
        }

        /// <summary>
        /// The journal lines written by what runs in the action.
        /// </summary>
        public static List<string> Journal(string name, Action action)
        {
            int seen = Lines(name).Count;
            action();
            return Lines(name).Skip(seen).ToList();
        }

        public static List<object[]> Query(string sql, string uuid)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=LocalPrinting.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddWithValue("$uuid", uuid);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Registers the printer with firmware_set_values, as a job must before it prints.
        /// </summary>
        public static JObject Setup(string model, string serial, string firmware)
        {
            return Post("fiscal_printer_setup", new { printer_name = serial, printer_model = model, port_name = "COM3", type = "firmware_set_values", firmware_version = firmware });
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static List<string> Lines(string name)
        {
            string file = Path.Combine(Folder, name);
            return File.Exists(file) ? File.ReadAllLines(file).ToList() : new List<string>();
        }

        /// <summary>
        /// True once a program started in http mode on this address answers.
        /// </summary>
        public static bool Answers(string url)
        {
            try
            {
                using (WebClient client = new WebClient()) client.UploadString(url + "ping", "{}");
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static string FindRoot(string folder)
        {
            while (!File.Exists(Path.Combine(folder, "LocalPrinting.csproj"))) folder = Path.GetDirectoryName(Path.GetFullPath(folder).TrimEnd('/'));
            return folder;
        }
    }
}
