/*
 * Groups payment totals by currency and tender type. The constructor copies one Payment,
 * AddConvertedAmount adds the converted amounts of further payments, and GetKey gives the grouping
 * key. The static GetKey computes the same key straight from a Payment, so a payment can be
 * matched to an existing reference.
 */
using FiscalPrint.Wrappers;
using System;

namespace LocalPrinting.Wrappers
{
    public class PaymentReference
    {
        public string tender_type_value { get; set; }
        public String currency_code { get; set; }
        public double converted_amount { get; set; }

        public PaymentReference(Payment payment)
        {
            currency_code = payment.currency_code;
            tender_type_value = payment.tender_type_value;
            converted_amount = payment.converted_amount;
        }

        public void AddConvertedAmount(double convertedAmount)
        {
            converted_amount += convertedAmount;
        }

        /// <summary>
        /// Codes not starting with "VE" get the prefix "1_" and the rest get "2_": USD with CASH
        /// gives "1_USD_CASH", and VES with CASH gives "2_VES_CASH". A null currency code throws
        /// NullReferenceException.
        /// </summary>
        public String GetKey()
        {
            String key = "";

            if (!currency_code.StartsWith("VE"))
            {
                key = "1_" + currency_code + "_" + tender_type_value;
            }
            else
            {
                key = "2_" + currency_code + "_" + tender_type_value;
            }

            return key;
        }

        /// <summary>
        /// This must build the same key as the instance GetKey, or payments stop matching their
        /// references.
        /// </summary>
        public static String GetKey(Payment payment)
        {
            String key = "";

            if (!payment.currency_code.StartsWith("VE"))
            {
                key = "1_" + payment.currency_code + "_" + payment.tender_type_value;
            }
            else
            {
                key = "2_" + payment.currency_code + "_" + payment.tender_type_value;
            }

            return key;
        }
    }
}
