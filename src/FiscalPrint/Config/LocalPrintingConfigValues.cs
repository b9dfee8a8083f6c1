/*
 * Extends the fiscal printer settings with a start mode and a server host.
 */
using System;

namespace FiscalPrint.Config
{
    public class LocalPrintingConfigValues : FiscalPrinterConfigValues
    {
        public String start_mode { get; set; }
        public String server_host { get; set; }
    }
}
