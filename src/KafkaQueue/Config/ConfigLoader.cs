using Newtonsoft.Json;
using System.IO;

namespace KafkaQueue.Config
{
    /// <summary>
    /// Reads a JSON settings file into T.
    /// </summary>
    public class ConfigLoader<T>
    {
        private T configValues;

        public ConfigLoader(string configFile)
        {
            configValues = JsonConvert.DeserializeObject<T>(File.ReadAllText(configFile));
        }

        public T GetConfigValues()
        {
            return configValues;
        }
    }
}
