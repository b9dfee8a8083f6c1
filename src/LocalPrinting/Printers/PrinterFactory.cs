/*
 * Maps a printer code string to a new IPrinter implementation through one shared factory object.
 * getInstance creates the factory on first use, and getPrinter matches the code exactly, logs the
 * chosen model and throws for any code it does not know.
 */
using System;
using FiscalPrint.Logger;
using FiscalPrint.Printers;
namespace LocalPrinting.Printers
{
    /// <summary>
    /// PrinterFactory which create printer with a selected mode
    /// </summary>
    public class PrinterFactory
    {
        //Singleton
        static PrinterFactory loader;
        /// <summary>
        /// Case-sensitive codes matched by getPrinter; pnp_220a and pf_300a both produce a PF_300A.
        /// </summary>
        public const string PRINTER_HKA_80 = "hka_80";
        public const string PRINTER_PP9_PLUS = "pp9_plus";
        public const string PRINTER_PF_220A = "pnp_220a";
        public const string PRINTER_PF_300A = "pf_300a";

        /// <summary>
        /// Factory Instance
        /// </summary>
        /// <returns></returns>
        public static PrinterFactory getInstance()
        {
            if (loader != null)
                return loader;

            loader = new PrinterFactory();

            return loader;
        }

        /// <summary>
        /// Return a printer with the selected mode
        /// </summary>
        /// <param name="printerCode"></param>
        /// <returns></returns>
        public IPrinter getPrinter(string printerCode)
        {
            IPrinter iPrinter = null;
            // A new printer object is built on every call; a null code matches no case and ends in
            // the exception below.
            switch (printerCode)
            {
                case PRINTER_HKA_80:
                    LoggerManager.GetInstance().Information("Printer: The Factory HKA 80");
                    iPrinter = new LocalPrinting.Printers.HKA_80.HKA_80();
                    break;
                case PRINTER_PP9_PLUS:
                    LoggerManager.GetInstance().Information("Printer: The Factory PP9 Plus");
                    iPrinter = new LocalPrinting.Printers.PP9_Plus.PP9_Plus();
                    break;
                case PRINTER_PF_220A:
                case PRINTER_PF_300A:
                    LoggerManager.GetInstance().Information("Printer: EPSON PF 300A");
                    iPrinter = new LocalPrinting.PnP.PF_300A();
                    break;
            }


            // Reached for unknown or null codes, and the message includes the code as it was
            // received.
            if (iPrinter == null)
            {
                LoggerManager.GetInstance().Information("Unsupported printer " + printerCode);
                throw new Exception("Unsupported printer " + printerCode);
            }

            return iPrinter;
        }
    }
}
