/*
 * Provides a one-entry printer flag table and a 24-entry payment-method table, both built by field
 * initializers. They are read through copied lists, the live flag dictionary, or single-key
 * lookups that throw an Exception when the key is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalPrinting.FiscalPrinter;
namespace LocalPrinting.Printers.PP9_Plus
{
    public class FirmwareVersion02 : FirmwareLoader
    {
        public const string FIRMWARE_VERSION = "V02";
        public const string description = "ENABLE IGTF NORVIDOR TFHKA_Flags Settings";
        private const string flagCommand = "PJ";
        private const string paymentMethodCommand = "PE";
        /// <summary>
        /// Only FLAG50 is defined, mapped to "PJ5001", so getSupportedFlags returns a single value
        /// and any other flag name is absent.
        /// </summary>
        private Dictionary<string, string> flagList = new Dictionary<string, string>()
        {
                {"FLAG50","PJ5001"},
        };
        private Dictionary<int, string> PaymentMethodsList = new Dictionary<int, string>()
        {
                {1,"PE01EFECTIVO"},
                {2,"PE02TARJETA"},
                {3,"PE03TRANSFERENCIA"},
                {4,"PE04PAGO MOVIL"},
                {5,"PE05AJUSTE"},
                {6,"PE06CAMBIO"},
                {7,"PE07CHEQUE"},
                {8,"PE08DEPOSITO"},
                {9,"PE09NOTA CREDITO"},
                {10,"PE10AJUSTE"},
                {11,"PE11CHEQUE 5"},
                {12,"PE12CHEQUE 6"},
                {13,"PE13TARJETA 1"},
                {14,"PE14TARJETA 2"},
                {15,"PE15OTROS PAGOS"},
                {16,"PE16TARJETA I"},
                {17,"PE17TRASNFERENCIA I"},
                {18,"PE18PAGO MOVIL I"},
                {19,"PE19TICKET 1"},
                {20,"PE20EFECTIVO I"},
                {21,"PE21TARJETA I"},
                {22,"PE22TRANSFERENCIA I"},
                {23,"PE23PAGO MOVIL I"},
                {24,"PE24TICKET 6"}
        };

        public FirmwareVersion02()
        {

        }
        public List<string> getPaymentList()
        {
            // Each call returns a fresh copy of the 24 payment strings.
            return PaymentMethodsList.Values.ToList();
        }
        public string getFlagValue(string flagCode, Dictionary<string, string> flagList)
        {
            string value;
            // Searches the argument, not the field. For example, "FLAG50" looked up in
            // GetFlagList() gives "PJ5001", while "FLAG00" throws.
            if (!flagList.TryGetValue(flagCode, out value))
            {
                throw new Exception("Error, flag not found");
            }   
            return value;
        }

        public List<string> getSupportedFlags()
        {
            return flagList.Values.ToList();
        }

        public Dictionary<string, string>  GetFlagList()
        {
            // This is the shared instance, so changes made through it persist in this loader.
            return flagList;
        }
        public string getPaymentValue(string PaymentCode, Dictionary<string, string> PaymentList)
        {
            string value;
            // With a null PaymentList, the one-entry flag table is searched, so only "FLAG50"
            // succeeds and every other code throws.
            if (!(PaymentList ?? flagList).TryGetValue(PaymentCode, out value))
            {
                throw new Exception("Error, flag not found");
            }
            return value;
        }
    }
}
