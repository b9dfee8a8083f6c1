namespace FiscalPrint.Config
{
    /// <summary>
    /// The default fiscal printer: used when a job names no port or model.
    /// </summary>
    public class Device
    {
        public string name { get; set; }
        public string port_name { get; set; }
        public string model { get; set; }
    }
}
