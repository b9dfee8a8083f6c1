/*
 * Turns raw printer feedback into text and exceptions. Integer status codes become Spanish
 * messages, and the driver's two-letter reply codes become readable text. Any reply other than OK
 * is logged and then thrown as an exception. Callers first get a reply or status from the driver,
 * then pass it to ConvertErrorCode, GetPrinterMessage or ValidateError; the class keeps no state
 * of its own.
 */
using System;
using FiscalPrint.Logger;
namespace LocalPrinting.PnP
{
    /// <summary>
    /// PnPUtils which contains all the Constants and the handler methods needed to work....
    /// </summary>
    public class PnPUtils
    {
        /// <summary>
        /// Codes 6, 7 and 9, anything above 14, negative values and 0 all get the default "ready"
        /// message from GetPrinterMessage.
        /// </summary>
        public const int PRINTER_STATUS_OK = 0;
        /// <summary>
        /// The status codes are declared const because GetPrinterMessage uses them as switch case
        /// labels, and case labels must be compile-time constants.
        /// </summary>
        public const int PRINTER_STATUS_OK_FISCAL_DOCUMENT_PRINTING = 1;
        public const int PRINTER_STATUS_OK_NON_FISCAL_DOCUMENT_PRINTING = 2;
        public const int PRINTER_STATUS_OK_ACTIVE_SLIP = 3;
        public const int PRINTER_STATUS_ERROR_WAITING_Z_REPORT_DAILY = 4;
        public const int PRINTER_STATUS_OK_FISCAL_DOCUMENT_LINE_PRINTING = 5;
        /// <summary>
        /// Code 8 has its own message, separate from code 4, because this lock is cleared by a
        /// reset rather than by a Z report.
        /// </summary>
        public const int PRINTER_STATUS_ERROR_WAITING_Z_REPORT = 8;
        public const int PRINTER_STATUS_ERROR_CRITICAL_BCC_RAM = 10;
        public const int PRINTER_STATUS_ERROR_CRITICAL_BCC_ROM = 11;
        public const int PRINTER_STATUS_ERROR_CRITICAL_DATE_RAM = 12;
        public const int PRINTER_STATUS_ERROR_CRITICAL_DATE_FORMAT_FOR_Z_REPORT = 13;
        public const int PRINTER_STATUS_ERROR_CRITICAL_LIMIT_MEMMORY_USED = 14;


        /// <summary>
        /// Two-letter reply codes from the driver. ValidateError treats anything other than OK as a
        /// failure.
        /// </summary>
        public static string ER = "ER";
        /// <summary>
        /// These are static fields, not constants, so ConvertErrorCode and ValidateError compare
        /// against whatever value each field holds at the moment of the call.
        /// </summary>
        public static string TO = "TO";
        public static string NP = "NP";
        public static string OK = "OK";

        #region STATUS
        /// <summary>
        /// Each status request is a single uppercase letter, stored as a static string field in the
        /// same way as the reply codes.
        /// </summary>
        public static string STATUS_REQUEST_N = "N";
        public static string STATUS_REQUEST_E = "E";
        public static string STATUS_REQUEST_A = "A";
        public static string STATUS_REQUEST_B = "B";
        public static string STATUS_REQUEST_C = "C";
        public static string STATUS_REQUEST_R = "R";
        public static string STATUS_REQUEST_F = "F";
        public static string STATUS_REQUEST_J = "J";
        public static string STATUS_REQUEST_S = "S";
        public static string STATUS_REQUEST_T = "T";
        public static string STATUS_REQUEST_U = "U";
        public static string STATUS_REQUEST_V = "V";
        #endregion


        /// <summary>
        /// Get the message from the Printer Response Status  
        /// </summary>
        /// <param name="printerStatusCode"></param>
        /// <returns></returns>
        public static string GetPrinterMessage(int printerStatusCode)
        {
            // Every branch assigns a message, so this method never returns null.
            string response = null;
            // The switch compares the exact integer. For example, 8 selects the reset message,
            // while 9 falls through to the default ready message.
            switch (printerStatusCode)
            {
                case PRINTER_STATUS_OK_FISCAL_DOCUMENT_PRINTING:
                    response = "Factura fiscal en curso. Esperando por un ítem, cerrar/cancelar la factura. Solo se admitieran comandos relacionados al la factura fiscal";
                    break;
                case PRINTER_STATUS_OK_NON_FISCAL_DOCUMENT_PRINTING:
                    response = "Documento no fiscal en curso. Esperando por línea de texto, cerrar el documento. Solo se admitieran comandos relacionados a documentos no fiscales";
                    break;
                case PRINTER_STATUS_OK_ACTIVE_SLIP:
                    response = "SLIP activo. Solo se admitieran comandos relacionados a documentos no fiscales o comandos para el formato de cheques";
                    break;
                case PRINTER_STATUS_ERROR_WAITING_Z_REPORT_DAILY:
                    response = "Mas de un día desde el último reporte Z. Es necesario un reporte Z. Para poder realizar una venta se deberá efectuar previamente un reporte Z";
                    break;
                case PRINTER_STATUS_OK_FISCAL_DOCUMENT_LINE_PRINTING:
                    response = "Primeras líneas descriptivas de una factura fiscal impresas";
                    break;
                case PRINTER_STATUS_ERROR_WAITING_Z_REPORT:
                    // This message has embedded newlines, so anything that displays it shows three
                    // separate lines.
                    response = "Equipo bloqueado a la espera de impresión de cierre Z:\nEsto sucede cuando acaba el papel cuando se está imprimiendo un cierre Z.\nSe debe hacer un RESET al equipo";
                    break;
                case PRINTER_STATUS_ERROR_CRITICAL_BCC_RAM:
                    response = "Error critico. Error en BCC RAM. Es necesaria la intervención del servicio técnico";
                    break;
                case PRINTER_STATUS_ERROR_CRITICAL_BCC_ROM:
                    response = "Error critico. Error en BCC ROM. Es necesaria la intervención del servicio técnico";
                    break;
                case PRINTER_STATUS_ERROR_CRITICAL_DATE_RAM:
                    response = "Error critico. Error de formato de FECHA en RAM. Es necesaria la intervención del servicio técnico";
                    break;
                case PRINTER_STATUS_ERROR_CRITICAL_DATE_FORMAT_FOR_Z_REPORT:
                    response = "Error critico. Error de formato de datos al realizar un Z. Es necesaria la intervención del servicio técnico";
                    break;
                case PRINTER_STATUS_ERROR_CRITICAL_LIMIT_MEMMORY_USED:
                    response = "Error critico. Limite de memoria fiscal. Es necesaria la intervención del servicio técnico";
                    break;
                default:
                    response = "Impresora lista para abrir una factura, abrir un documento no fiscal, hacer un reporte Z o un reporte de memoria fiscal";
                    break;
            }
            return response;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive. Any other code is returned unchanged, and a null
        /// code throws NullReferenceException.
        /// </summary>
        public static string ConvertErrorCode(string error)
        {
            // The four codes are all different, so the order of these checks does not change the
            // result. For example, "TO" gives the timeout text.
            if (error.Equals(ER))
            {
                return "Existe un error";
            }
            else if (error.Equals(NP))
            {
                return "Puerto No Abierto";
            }
            else if (error.Equals(TO))
            {
                return "Se ecedió el tiempo de respuesta esperado del equipo";
            }
            else if (error.Equals(OK))
            {
                return "Transmisión/recepción fue correcta";
            }
            // An unknown reply passes through unchanged. For example, "XY" is returned as "XY", so
            // callers cannot tell a translated message from a raw code by the return value alone.
            return error;
        }

        /// <summary>
        /// Any reply other than exactly "OK" is logged and then thrown. A normal return is
        /// therefore always false, and callers only see failures as exceptions. A null reply throws
        /// NullReferenceException before anything is logged.
        /// </summary>
        public static bool ValidateError(string error, string errorText)
        {
            bool response = false;
            // Equals here is ordinal and case-sensitive, so "ok" or "OK " with a trailing space
            // counts as an error.
            if (!error.Equals(OK))
            {
                response = true;
                // Logging comes before the throw so the failure is recorded even if a caller
                // catches the exception and carries on. For example, errorText "OpenPort" produces
                // "Error Executing [OpenPort]". The reply code itself does not appear in the text.
                LoggerManager.GetInstance().Error("Error Executing [" + errorText + "]");
                // A plain System.Exception is thrown, so a caller has to catch Exception itself to
                // handle this failure.
                throw new Exception("Error Executing [" + errorText + "]");
            }
            return response;
        }
    }
}
