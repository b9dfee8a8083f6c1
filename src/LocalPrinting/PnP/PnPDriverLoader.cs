/*
 * Exposes the printer driver's native functions as instance methods that choose the 32-bit or
 * 64-bit binding on each call and turn the returned pointer into a managed string. The constructor
 * records the process bitness once. Every method in the printer region then asks Is32Bits, calls
 * the same-named entry point on PnPDriver32 or PnPDriver64 with its arguments unchanged, and
 * passes the result to Marshal.PtrToStringAnsi. GetInstance hands out one shared object, though
 * the public constructor also allows separate instances, each fixing its bitness when it is
 * created.
 */
using System;
using System.Runtime.InteropServices;
namespace LocalPrinting.PnP
{
    /// <summary>
    /// PnPDriverLoader which contains all the Internal DRIVER Methods wich are available to work with....
    /// </summary>
    public class PnPDriverLoader
    {
        /// <summary>
        /// Shared object returned by GetInstance; it stays null until the first GetInstance call
        /// and no shown code resets it afterwards.
        /// </summary>
        private static PnPDriverLoader instance;
        /// <summary>
        /// True when the process is not 64-bit; only the constructor writes it, so the 32/64 choice
        /// cannot change for the life of an instance.
        /// </summary>
        bool _is32Bits;

        public PnPDriverLoader()
        {
            // The driver build is chosen from the process's bitness, as only that build loads into
            // it. It is read once here, so every call on this instance uses the same driver.
            _is32Bits = !System.Environment.Is64BitProcess;
        }

        /// <summary>
        /// Every printer method below branches on this value, so it alone decides which native
        /// binding receives each call.
        /// </summary>
        public bool Is32Bits()
        {
            return _is32Bits;
        }

        /// <summary>
        /// Creates the shared loader on the first call and returns that same object on every later
        /// call; objects built directly with new are separate from it.
        /// </summary>
        public static PnPDriverLoader GetInstance()
        {
            if (instance == null)
            {
                instance = new PnPDriverLoader();
            }
            return instance;
        }

        #region Printer Methods
        /// <summary>
        /// Each method in this region has the same shape: its arguments go to the matching
        /// PnPDriver32 or PnPDriver64 entry point in the same order, and Marshal.PtrToStringAnsi
        /// copies the returned pointer into a managed string. It reads up to the first null byte
        /// and gives null for a zero pointer; the pointer itself is not released here.
        /// </summary>
        public string OpenFiscalDocument(string businessPartnerName, string businessPartnerTaxId) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFabrefiscal(businessPartnerName, businessPartnerTaxId) : PnPDriver64.PFabrefiscal(businessPartnerName, businessPartnerTaxId));
        public string OpenNonFiscalDocument() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFAbreNF() : PnPDriver64.PFAbreNF());
        public string OpenPort(string port) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFabrepuerto(port) : PnPDriver64.PFabrepuerto(port));
        public string SendBarcode(string barcode) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFBarra(barcode) : PnPDriver64.PFBarra(barcode));
        public string ChangeRate(string rate1, string rate2, string rate3) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFcambiatasa(rate1, rate2, rate3) : PnPDriver64.PFcambiatasa(rate1, rate2, rate3));
        public string ChangeDate(string date, string time) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFcambiofecha(date, time) : PnPDriver64.PFcambiofecha(date, time));
        public string ChangePersonType(string type) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFCambtipoContrib(type) : PnPDriver64.PFCambtipoContrib(type));
        public string CancelDocument(string mode, string amount) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFCancelaDoc(mode, amount) : PnPDriver64.PFCancelaDoc(mode, amount));
        /// <summary>
        /// All nine values go to PFCheque2 in the order received, and all are strings, so swapping
        /// the amount, name, date, the four axis values or the two texts at a call site still
        /// compiles and silently changes what the driver gets.
        /// </summary>
        public string FillCheck(string amount, string businessPartnerName, string paymentDate, string axis1, string axis2, string axis3, string axis4, string text1, string text2) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFCheque2(amount, businessPartnerName, paymentDate, axis1, axis2, axis3, axis4, text1, text2) : PnPDriver64.PFCheque2(amount, businessPartnerName, paymentDate, axis1, axis2, axis3, axis4, text1, text2));
        public string CloseNonFiscalDocument() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFCierraNF() : PnPDriver64.PFCierraNF());
        public string ClosePort() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFcierrapuerto() : PnPDriver64.PFcierrapuerto());
        public string CutPaper() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFCortar() : PnPDriver64.PFCortar());
        public string Display950(string textMessage) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFDisplay950(textMessage) : PnPDriver64.PFDisplay950(textMessage));
        public string SetDepositType(string text1, string text2, string text3, string type) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFendoso(text1, text2, text3, type) : PnPDriver64.PFendoso(text1, text2, text3, type));
        public string LoadStatus(string statusToRequest) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFestatus(statusToRequest) : PnPDriver64.PFestatus(statusToRequest));
        public string OpenDrawer() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFGaveta() : PnPDriver64.PFGaveta());
        /// <summary>
        /// The six strings reach PFDevolucion in this order; because all are strings, a swapped
        /// date and hour is not caught by the compiler.
        /// </summary>
        public string OpenReturn(string businessPartnerName, string businessPartnerTaxId, string invoiceNo, string fiscalPrinterVelue, string date, string hour) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFDevolucion(businessPartnerName, businessPartnerTaxId, invoiceNo, fiscalPrinterVelue, date, hour) : PnPDriver64.PFDevolucion(businessPartnerName, businessPartnerTaxId, invoiceNo, fiscalPrinterVelue, date, hour));
        public string ReadClock() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFLeereloj() : PnPDriver64.PFLeereloj());
        public string SendNonFiscalDocumentLine(string text) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFLineaNF(text) : PnPDriver64.PFLineaNF(text));
        public string PrintLogo() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFLogoClick() : PnPDriver64.PFLogoClick());
        public string CloseParcialFiscalDocument() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFparcial() : PnPDriver64.PFparcial());
        /// <summary>
        /// Quantity, amount and tax rate are passed on as the caller formatted them, since nothing
        /// here converts or checks them.
        /// </summary>
        public string SendFiscalDocumentLine(string lineDescription, string quantity, string amount, string taxRate) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFrenglon(lineDescription, quantity, amount, taxRate) : PnPDriver64.PFrenglon(lineDescription, quantity, amount, taxRate));
        /// <summary>
        /// Takes the same three strings as PrintFiscalMemoReportByNumbers but calls PFrepMemNF
        /// instead of PFRepMemoriaNumero.
        /// </summary>
        public string PrintFiscalMemoReportByDates(string from, string to, string reportType) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFrepMemNF(from, to, reportType) : PnPDriver64.PFrepMemNF(from, to, reportType));
        public string PrintFiscalMemoReportByNumbers(string from, string to, string reportType) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFRepMemoriaNumero(from, to, reportType) : PnPDriver64.PFRepMemoriaNumero(from, to, reportType));
        public string PrintXReport() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFrepx() : PnPDriver64.PFrepx());
        public string PrintZReport() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFrepz() : PnPDriver64.PFrepz());
        public string ResetPrinter() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFreset() : PnPDriver64.PFreset());
        public string GetPrinterSerial() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFSerial() : PnPDriver64.PFSerial());
        public string DisableSlipMode() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFSLIPOFF() : PnPDriver64.PFSLIPOFF());
        public string EnableSlipMode() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFSlipON() : PnPDriver64.PFSlipON());
        public string SendFiscalText(string text) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFTfiscal(text) : PnPDriver64.PFTfiscal(text));
        public string ChangePrinterType(string model) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFTipoImp(model) : PnPDriver64.PFTipoImp(model));
        public string PrintInvoiceTotal() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFtotal() : PnPDriver64.PFtotal());
        public string PrintInvoiceTotalLite() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFtoteconomico() : PnPDriver64.PFtoteconomico());
        public string GetLastResult() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFultimo() : PnPDriver64.PFultimo());
        public string GenerateValidationFor675(string field1, string field2, string field3, string field4) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFvalida675(field1, field2, field3, field4) : PnPDriver64.PFvalida675(field1, field2, field3, field4));
        public string GetDriverVersion() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFversion() : PnPDriver64.PFversion());
        public string RotateCheck() => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFVoltea() : PnPDriver64.PFVoltea());
        /// <summary>
        /// Forwards a raw command string to PFComando without checking it, so its format is
        /// entirely up to the caller.
        /// </summary>
        public string SendCommand(string command) => Marshal.PtrToStringAnsi(Is32Bits() ? PnPDriver32.PFComando(command) : PnPDriver64.PFComando(command));
        #endregion
    }
}
