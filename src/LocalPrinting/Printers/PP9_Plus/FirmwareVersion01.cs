/*
 * Holds a fixed table of printer flag command strings and a numbered table of payment-method
 * command strings, and exposes them as copied lists, the live flag dictionary, or single lookups
 * by key. Each flag value is "PJ" followed by digits, and each payment value is "PE" plus a
 * two-digit number and a label, with the number matching its integer key. Both tables are filled
 * by field initializers, so they are ready once the empty constructor returns, and no method here
 * changes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LocalPrinting.FiscalPrinter;
namespace LocalPrinting.Printers.PP9_Plus
{
    public class FirmwareVersion01 : FirmwareLoader
    {
        public const string FIRMWARE_VERSION = "V01";
        public const string description = "Default NORVIDOR TFHKA_Flags Settings";
        private const string flagCommand = "PJ";
        private const string paymentMethodCommand = "PE";
        /// <summary>
        /// Keys are flag names and not every number is present (FLAG06 and FLAG08 have no entry,
        /// for example), so looking them up in this dictionary throws.
        /// </summary>
        private Dictionary<string, string> flagList = new Dictionary<string, string>()
        {
                {"FLAG00","PJ0000"},
                {"FLAG01","PJ0100"},
                {"FLAG02","PJ0200"},
                {"FLAG03","PJ0300"},
                {"FLAG04","PJ0400"},
                {"FLAG05","PJ0500"},
                {"FLAG07","PJ0700"},
                {"FLAG09","PJ0900"},
                {"FLAG14","PJ1400"},
                {"FLAG15","PJ1500"},
                {"FLAG16","PJ1600"},
                {"FLAG17","PJ1700"},
                {"FLAG18","PJ1800"},
                {"FLAG19","PJ1900"},
                {"FLAG21","PJ2130"},
                {"FLAG23","PJ2300"},
                {"FLAG24","PJ2400"},
                {"FLAG25","PJ2500"},
                {"FLAG26","PJ2600"},
                {"FLAG28","PJ2801"},
                {"FLAG29","PJ2900"},
                {"FLAG30","PJ3000"},
                {"FLAG31","PJ3100"},
                {"FLAG32","PJ3200"},
                {"FLAG34","PJ3400"},
                {"FLAG35","PJ3500"},
                {"FLAG37","PJ3700"},
                {"FLAG38","PJ3800"},
                {"FLAG40","PJ4000"},
                {"FLAG42","PJ4200"},
                {"FLAG43","PJ4300"},
                {"FLAG44","PJ4400"},
                {"FLAG49","PJ4900"},
                {"FLAG50","PJ5000"},
                {"FLAG51","PJ5100"},
                {"FLAG52","PJ5200"},
                {"FLAG54","PJ5400"},
                {"FLAG55","PJ5500"},
                {"FLAG56","PJ5600"},
                {"FLAG59","PJ5900"},
                {"FLAG60","PJ6000"},
                {"FLAG63","PJ6319"}
        };
        /// <summary>
        /// Keys run 1 to 24 with no gaps, and the digits after "PE" repeat the key: key 4 maps to
        /// "PE04PAGO MOVIL".
        /// </summary>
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

        public FirmwareVersion01()
        {

        }
        public List<string> getPaymentList()
        {
            // Builds a new list on each call, so a caller can change it without touching the
            // table.
            return PaymentMethodsList.Values.ToList();
        }
        public string getFlagValue(string flagCode, Dictionary<string, string> flagList)
        {
            string value;
            // The lookup uses the dictionary passed in, which hides the field of the same name. A
            // null argument fails with NullReferenceException before any lookup. For example,
            // "FLAG21" looked up in GetFlagList() yields "PJ2130".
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
            // Returns the field itself rather than a copy, so a caller's edits change what
            // getSupportedFlags and later lookups see.
            return flagList;
        }
        public string getPaymentValue(string PaymentCode, Dictionary<string, string> PaymentList)
        {
            string value;
            // A null PaymentList falls back to this instance's flag table, so a null call turns a
            // flag name such as "FLAG00" into "PJ0000". PaymentMethodsList is never searched here
            // because its keys are ints.
            if (!(PaymentList ?? flagList).TryGetValue(PaymentCode, out value))
            {
                throw new Exception("Error, flag not found");
            }
            return value;
        }
    }
}
