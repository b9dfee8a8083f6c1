/*
 * Resolves printer drivers by model and caches them. A null or empty model or port falls back to
 * the device values in the local printing config. GetPrinter asks PrinterFactory only once per
 * model. Each new printer gets the shared config object before it is cached, and later requests
 * for that model return the cached instance.
 */
using FiscalPrint.Config;
using FiscalPrint.Printers;
using LocalPrinting.Printers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FiscalPrint.Printers
{
    public class PrinterManager
    {
        private Dictionary<String, IPrinter> _printers = new Dictionary<String, IPrinter>();

        private LocalPrintingConfigValues _configValues;

        public PrinterManager(LocalPrintingConfigValues _configValues)
        {
            this._configValues = _configValues;
        }

        /// <summary>
        /// Only null or "" is replaced, so a string of spaces is kept. Without a config the input
        /// comes back unchanged, so the result can still be null or empty.
        /// </summary>
        public String GetValidPortName(String portName)
        {
            if(portName == null || portName.Length == 0)
            {
                if(_configValues != null)
                {
                    portName = _configValues.GetDevicePortName();
                }
            }
            return portName;
        }

        public String GetValidPrinterModel(String printerModel)
        {
            if(printerModel == null || printerModel.Length == 0)
            {
                if(_configValues != null)
                {
                    printerModel = _configValues.GetDeviceModel();
                }
            }
            return printerModel;
        }

        /// <summary>
        /// Only a null model throws. An empty model with no config reaches the factory as "".
        /// </summary>
        public IPrinter GetPrinter(String printerModel)
        {
            printerModel = GetValidPrinterModel(printerModel);

            if(printerModel == null)
                throw new Exception("Printer Model not found, please set default from config file");

            if(!_printers.ContainsKey(printerModel))
            {
                IPrinter _printer = PrinterFactory.getInstance().getPrinter(printerModel);
                if (_printer != null)
                {
                    _printer.SetConfigValues(_configValues);
                }
                // A null from the factory is cached too, so later calls with that model return
                // null without asking the factory again.
                _printers.Add(printerModel, _printer);
            }

            return _printers[printerModel];
        }
    }
}
