/*
 * Declares the 64-bit driver's exports for platform invoke, with the same methods, parameters and
 * order as PnPDriver32; only the library name differs. Each method binds by its own name, since no
 * EntryPoint is set. Strings go in as null-terminated ANSI copies, and replies come back as
 * pointers that the marshaler does not touch. The two classes load separate libraries, so a
 * process that calls only this one never loads the 32-bit file.
 */
using System;
using System.Runtime.InteropServices;

namespace LocalPrinting.PnP
{
    /// <summary>
    /// The PnP driver library for a 64-bit system ("pnpdll64"). Each function returns a pointer to
    /// the driver's ANSI reply, which PnPDriverLoader reads.
    /// </summary>
    public static class PnPDriver64
    {
        /// <summary>
        /// Resolved at the first call like the 32-bit name. If the library found is a 32-bit build,
        /// the 64-bit process gets BadImageFormatException rather than a driver reply.
        /// </summary>
        private const string DRIVER = "pnpdll64";

        /// <summary>
        /// IntPtr keeps the marshaler from treating the reply as a string it owns and freeing it
        /// after the copy; the pointer is passed back unchanged.
        /// </summary>
        [DllImport(DRIVER)] public static extern IntPtr PFabrefiscal(string businessPartnerName, string businessPartnerTaxId);
        [DllImport(DRIVER)] public static extern IntPtr PFAbreNF();
        [DllImport(DRIVER)] public static extern IntPtr PFabrepuerto(string port);
        [DllImport(DRIVER)] public static extern IntPtr PFBarra(string barcode);
        [DllImport(DRIVER)] public static extern IntPtr PFcambiatasa(string rate1, string rate2, string rate3);
        [DllImport(DRIVER)] public static extern IntPtr PFcambiofecha(string date, string time);
        [DllImport(DRIVER)] public static extern IntPtr PFCambtipoContrib(string type);
        [DllImport(DRIVER)] public static extern IntPtr PFCancelaDoc(string mode, string amount);
        /// <summary>
        /// On x64 there is a single calling convention, so a parameter count that differs from the
        /// export does not corrupt the stack. Instead, the driver reads argument slots that were
        /// never filled.
        /// </summary>
        [DllImport(DRIVER)] public static extern IntPtr PFCheque2(string amount, string businessPartnerName, string paymentDate, string axis1, string axis2, string axis3, string axis4, string text1, string text2);
        [DllImport(DRIVER)] public static extern IntPtr PFCierraNF();
        [DllImport(DRIVER)] public static extern IntPtr PFcierrapuerto();
        [DllImport(DRIVER)] public static extern IntPtr PFCortar();
        [DllImport(DRIVER)] public static extern IntPtr PFDisplay950(string textMessage);
        [DllImport(DRIVER)] public static extern IntPtr PFendoso(string text1, string text2, string text3, string type);
        [DllImport(DRIVER)] public static extern IntPtr PFestatus(string statusToRequest);
        [DllImport(DRIVER)] public static extern IntPtr PFGaveta();
        [DllImport(DRIVER)] public static extern IntPtr PFDevolucion(string businessPartnerName, string businessPartnerTaxId, string invoiceNo, string fiscalPrinterVelue, string date, string hour);
        [DllImport(DRIVER)] public static extern IntPtr PFLeereloj();
        [DllImport(DRIVER)] public static extern IntPtr PFLineaNF(string text);
        [DllImport(DRIVER)] public static extern IntPtr PFLogoClick();
        [DllImport(DRIVER)] public static extern IntPtr PFparcial();
        [DllImport(DRIVER)] public static extern IntPtr PFrenglon(string lineDescription, string quantity, string amount, string taxRate);
        [DllImport(DRIVER)] public static extern IntPtr PFrepMemNF(string from, string to, string reportType);
        [DllImport(DRIVER)] public static extern IntPtr PFRepMemoriaNumero(string from, string to, string reportType);
        [DllImport(DRIVER)] public static extern IntPtr PFrepx();
        [DllImport(DRIVER)] public static extern IntPtr PFrepz();
        [DllImport(DRIVER)] public static extern IntPtr PFreset();
        [DllImport(DRIVER)] public static extern IntPtr PFSerial();
        /// <summary>
        /// GetProcAddress matches names case-sensitively, so spellings such as PFSLIPOFF beside
        /// PFSlipON must stay exactly as exported.
        /// </summary>
        [DllImport(DRIVER)] public static extern IntPtr PFSLIPOFF();
        [DllImport(DRIVER)] public static extern IntPtr PFSlipON();
        [DllImport(DRIVER)] public static extern IntPtr PFTfiscal(string text);
        [DllImport(DRIVER)] public static extern IntPtr PFTipoImp(string model);
        [DllImport(DRIVER)] public static extern IntPtr PFtotal();
        [DllImport(DRIVER)] public static extern IntPtr PFtoteconomico();
        [DllImport(DRIVER)] public static extern IntPtr PFultimo();
        [DllImport(DRIVER)] public static extern IntPtr PFvalida675(string field1, string field2, string field3, string field4);
        [DllImport(DRIVER)] public static extern IntPtr PFversion();
        [DllImport(DRIVER)] public static extern IntPtr PFVoltea();
        [DllImport(DRIVER)] public static extern IntPtr PFComando(string command);
    }
}
