/*
 * Holds, for each of two printer firmware levels, two fixed tables of printer command strings:
 * named flags and numbered payment methods. Each class derives from FirmwareLoader and fills its
 * tables through field initializers when it is constructed, and no shown method changes them
 * afterwards. FirmwareVersion02 carries a single flag entry and renames some payment entries
 * relative to FirmwareVersion01. The lookup methods search a dictionary the caller passes in, not
 * the class's own tables, so looking up this class's flags means passing back the result of
 * GetFlagList.
 */
using LocalPrinting.FiscalPrinter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LocalPrinting.Printers.HKA_80
{
    public class FirmwareVersion01 : FirmwareLoader
    {
        public const string FIRMWARE_VERSION = "V01";
        public const string description = "Default setting for fiscal Printer based on IxdeZo definition witout FBTT";
        private const string flagCommand = "PJ";
        private const string paymentMethodCommand = "PE";
        /// <summary>
        /// Keys are flag names and values are complete command strings that begin with the "PJ"
        /// prefix. Not every number has an entry: FLAG06, for example, is absent, so looking it up
        /// through getFlagValue throws.
        /// </summary>
        private Dictionary<String, String> flagList = new Dictionary<string, string>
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
        /// Keys run from 1 to 24, and each value repeats its key as two digits after the "PE"
        /// prefix. For example, key 4 gives "PE04PAGO MOVIL".
        /// </summary>
        private Dictionary<Int32, String> PaymentMethodsList = new Dictionary<Int32, String>
            {
                {1, "PE01EFECTIVO"},
                {2, "PE02TARJETA"},
                {3, "PE03TRANSFERENCIA"},
                {4, "PE04PAGO MOVIL"},
                {5, "PE05AJUSTE"},
                {6, "PE06CAMBIO"},
                {7, "PE07CHEQUE"},
                {8, "PE08DEPOSITO"},
                {9, "PE09NOTA CREDITO"},
                {10, "PE10AJUSTE"},
                {11, "PE11CHEQUE 5"},
                {12, "PE12CHEQUE 6"},
                {13, "PE13TARJETA 1"},
                {14, "PE14TARJETA 2"},
                {15, "PE15OTROS PAGOS"},
                {16, "PE16TARJETA I"},
                {17, "PE17TRASNFERENCIA I"},
                {18, "PE18PAGO MOVIL I"},
                {19, "PE19TICKET 1"},
                {20, "PE20EFECTIVO I"},
                {21, "PE21TARJETA I"},
                {22, "PE22TRANSFERENCIA I"},
                {23, "PE23PAGO MOVIL I"},
                {24, "PE24TICKET 6"}
            };

        public FirmwareVersion01() : base() { }

        /// <summary>
        /// ToList copies the values into a new list, so a caller changing the list leaves this
        /// table untouched.
        /// </summary>
        public List<string> getPaymentList() => PaymentMethodsList.Values.ToList();

        /// <summary>
        /// Searches the dictionary passed as the argument, which hides the field of the same name.
        /// A missing key throws a plain Exception instead of returning null. For example, passing
        /// GetFlagList() and "FLAG21" returns "PJ2130".
        /// </summary>
        public string getFlagValue(string flagCode, Dictionary<string, string> flagList)
        {
            string payload;
            if (!flagList.TryGetValue(flagCode, out payload))
            {
                throw new Exception("Error, flag not found");
            }
            return payload;
        }
        public List<string> getSupportedFlags() => flagList.Values.ToList();


        /// <summary>
        /// Returns the instance's own dictionary rather than a copy, so a caller's edits change
        /// what getSupportedFlags reports afterwards.
        /// </summary>
        public Dictionary<string, string> GetFlagList() => flagList;

        /// <summary>
        /// The dictionary is string-keyed and supplied by the caller. A missing code throws with
        /// the same message as the flag lookup.
        /// </summary>
        public string getPaymentValue(string PaymentCode, Dictionary<string, string> PaymentList)
        {
            string payload;
            if (!PaymentList.TryGetValue(PaymentCode, out payload))
            {
                throw new Exception("Error, flag not found");
            }
            return payload;
        }

    }

    /// <summary>
    /// Has the same members and behaviour as FirmwareVersion01 and differs only in the contents of
    /// its two tables.
    /// </summary>
    public class FirmwareVersion02 : FirmwareLoader
    {
        public const string FIRMWARE_VERSION = "V02";
        public const string description = "Enable FBTT for fiscal Printer based on IxdeZo definition";
        private const string flagCommand = "PJ";
        private const string paymentMethodCommand = "PE";
        /// <summary>
        /// Holds only FLAG50, mapped to "PJ5001" where FirmwareVersion01 maps it to "PJ5000".
        /// Looking up any other flag name against this table throws.
        /// </summary>
        private Dictionary<String, String> flagList = new Dictionary<string, string>
            {
                {"FLAG50","PJ5001"},
            };

        /// <summary>
        /// Uses the same 24 keys as FirmwareVersion01. Entries 16, 18, 20, 21 and 23 end in "IGTF"
        /// where FirmwareVersion01 ends them in "I", and every other entry is identical.
        /// </summary>
        private Dictionary<Int32, String> PaymentMethodsList = new Dictionary<Int32, String>
            {
                {1, "PE01EFECTIVO"},
                {2, "PE02TARJETA"},
                {3, "PE03TRANSFERENCIA"},
                {4, "PE04PAGO MOVIL"},
                {5, "PE05AJUSTE"},
                {6, "PE06CAMBIO"},
                {7, "PE07CHEQUE"},
                {8, "PE08DEPOSITO"},
                {9, "PE09NOTA CREDITO"},
                {10, "PE10AJUSTE"},
                {11, "PE11CHEQUE 5"},
                {12, "PE12CHEQUE 6"},
                {13, "PE13TARJETA 1"},
                {14, "PE14TARJETA 2"},
                {15, "PE15OTROS PAGOS"},
                {16, "PE16TARJETA IGTF"},
                {17, "PE17TRASNFERENCIA I"},
                {18, "PE18PAGO MOVIL IGTF"},
                {19, "PE19TICKET 1"},
                {20, "PE20EFECTIVO IGTF"},
                {21, "PE21TARJETA IGTF"},
                {22, "PE22TRANSFERENCIA I"},
                {23, "PE23PAGO MOVIL IGTF"},
                {24, "PE24TICKET 6"}
            };

        public FirmwareVersion02() : base() { }

        public List<string> getPaymentList() => PaymentMethodsList.Values.ToList();

        /// <summary>
        /// Against GetFlagList() from this class, "FLAG50" is the only name that resolves, giving
        /// "PJ5001".
        /// </summary>
        public string getFlagValue(string flagCode, Dictionary<string, string> flagList)
        {
            string payload;
            if (!flagList.TryGetValue(flagCode, out payload))
            {
                throw new Exception("Error, flag not found");
            }
            return payload;
        }

        /// <summary>
        /// Always returns a one-element list, because the table holds a single entry.
        /// </summary>
        public List<string> getSupportedFlags() => flagList.Values.ToList();


        public Dictionary<string, string> GetFlagList() => flagList;

        public string getPaymentValue(string PaymentCode, Dictionary<string, string> PaymentList)
        {
            string payload;
            if (!PaymentList.TryGetValue(PaymentCode, out payload))
            {
                throw new Exception("Error, flag not found");
            }
            return payload;
        }

    }
}
