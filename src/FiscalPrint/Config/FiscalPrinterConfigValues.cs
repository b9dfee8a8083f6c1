/*
 * Exposes the device and invoice configuration sections, with shortcuts for the device's name,
 * port and model.
 */
using KafkaQueue.Config;

namespace FiscalPrint.Config
{
    public class FiscalPrinterConfigValues : BaseConfigValues
    {
        public Device device { get; set; }

        public Invoice invoice { get; set; }

        public Device GetDevice()
        {
            return device;
        }

        /// <summary>
        /// Each getter reads through GetDevice, so a null device makes them throw
        /// NullReferenceException.
        /// </summary>
        public string GetDeviceName()
        {
            return GetDevice().name;
        }

        public string GetDevicePortName()
        {
            return GetDevice().port_name;
        }

        public string GetDeviceModel()
        {
            return GetDevice().model;
        }
    }
}
